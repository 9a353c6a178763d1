# 代用: ライセンスサーバー（account.license.example）と更新サーバー（updates.example）を兼ねる HTTPS サーバー。
# ライセンスは常に拒否する（認証・解除は NG、鍵のダウンロードは空）。更新は引数のフォルダのファイルを返す。
import http.server
import ssl
import sys

run_dir, updates_dir = sys.argv[1], sys.argv[2]


class Handler(http.server.SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=updates_dir, **kwargs)

    def do_POST(self):
        self.rfile.read(int(self.headers.get('Content-Length', 0)))
        path = self.path.split('?')[0]
        answers = {'/unpitu_auth.php': b'NG', '/unpitu_cancel.php': b'NG', '/download_private_key.php': b''}
        if path not in answers:
            self.send_error(404)
            return
        self.log_message('licence refused: %s', path)
        self.send_response(200)
        self.send_header('Content-Length', str(len(answers[path])))
        self.end_headers()
        self.wfile.write(answers[path])


server = http.server.ThreadingHTTPServer(('127.0.0.1', 443), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(run_dir + '/server.crt', run_dir + '/server.key')
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
