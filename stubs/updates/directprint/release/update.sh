#!/bin/sh
# 代用: 更新プログラム。起動されたことを記録するだけ。
echo "$(date '+%Y/%m/%d %H:%M:%S') 更新プログラムを起動しました" >> /tmp/directprint-host/update.log
