#!/usr/bin/env bash
# 代用: Windows のホスト環境。ディスプレイとシステムトレイ（Xvfb, openbox, trayer）、CUPS と cups-pdf プリンター、
# Mono のレジストリ（MachineGuid）、ライセンス・更新サーバーの代用（server.py）、hosts ファイルを用意し、
# その中で引数のコマンドを実行する。root で動かす（443番ポート、/etc/hosts、CA の登録）。
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
run=/tmp/directprint-host
mkdir -p "$run"

# ディスプレイとウィンドウマネージャー、システムトレイ
if [ -z "$DISPLAY" ]; then
    export DISPLAY=:99
    if ! xdpyinfo >/dev/null 2>&1; then
        Xvfb :99 -screen 0 1024x768x24 >"$run/xvfb.log" 2>&1 &
        until xdpyinfo >/dev/null 2>&1; do sleep 0.2; done
    fi
fi
pgrep -x openbox >/dev/null || { openbox >"$run/openbox.log" 2>&1 & }
pgrep -x trayer >/dev/null || { trayer --edge top --align right --widthtype request --height 24 >"$run/trayer.log" 2>&1 & }

# CUPS と cups-pdf プリンター（通常使うプリンターにする）
pgrep -x cupsd >/dev/null || cupsd
until lpstat -r >/dev/null 2>&1; do sleep 0.2; done
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -E -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
lpadmin -d PDF

# Mono のレジストリ: このマシンの /etc/machine-id から作った MachineGuid
export MONO_REGISTRY_PATH=$run/registry
key=$MONO_REGISTRY_PATH/LocalMachine/software/microsoft/cryptography
mkdir -p "$key"
guid=$(sed -E 's/^(.{8})(.{4})(.{4})(.{4})(.{12})$/\1-\2-\3-\4-\5/' /etc/machine-id)
echo "<values><value name=\"MachineGuid\" type=\"string\">$guid</value></values>" >"$key/values.xml"

# 代用サーバーの証明書（初回のみ作り、ローカル CA を信頼させる）と名前
if [ ! -f "$run/server.crt" ] || [ ! -f /usr/local/share/ca-certificates/directprint-stub.crt ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=directprint stub CA" \
        -keyout "$run/ca.key" -out "$run/ca.crt" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -subj "/CN=account.license.example" \
        -keyout "$run/server.key" -out "$run/server.csr" 2>/dev/null
    echo "subjectAltName=DNS:account.license.example,DNS:updates.example" >"$run/san.ext"
    openssl x509 -req -days 3650 -in "$run/server.csr" -CA "$run/ca.crt" -CAkey "$run/ca.key" \
        -CAcreateserial -extfile "$run/san.ext" -out "$run/server.crt" 2>/dev/null
    cp "$run/ca.crt" /usr/local/share/ca-certificates/directprint-stub.crt
    update-ca-certificates >/dev/null 2>&1
    pkill -f "server.py $run" || true
fi
grep -q "updates.example" /etc/hosts || echo "127.0.0.1 account.license.example updates.example" >>/etc/hosts

# 更新サーバーが返すファイル（起動のたびに stubs/updates から作り直す）
rm -rf "$run/updates"
cp -r "$stubs/updates" "$run/updates"
export DIRECTPRINT_UPDATES=$run/updates
if ! (exec 3<>/dev/tcp/127.0.0.1/443) 2>/dev/null; then
    python3 "$stubs/server.py" "$run" "$run/updates" >>"$run/server.log" 2>&1 &
    until (exec 3<>/dev/tcp/127.0.0.1/443) 2>/dev/null; do sleep 0.2; done
fi

# Windows の hosts ファイルの代わり（Environment.SystemDirectory が空のため \drivers\etc\hosts を指す）
mkdir -p /drivers/etc
[ -f /drivers/etc/hosts ] || echo "127.0.0.1 localhost" >/drivers/etc/hosts
export MONO_IOMAP=all

exec "$@"
