#!/usr/bin/env python3
# Stand-in for the game's web server: serves the files in stubs/www by the URL's path, whatever
# host the URL names, to clients that use it as their HTTP proxy. Listens on 127.0.0.1 only.
#   python3 stubs/webserver.py [PORT]        (default 8642; then http_proxy=http://127.0.0.1:PORT)
import http.server
import os
import sys
import urllib.parse

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "www")


class Handler(http.server.SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=ROOT, **kwargs)

    def translate_path(self, path):
        return super().translate_path(urllib.parse.urlsplit(path).path)


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8642
http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
