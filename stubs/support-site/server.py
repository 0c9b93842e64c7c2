#!/usr/bin/env python3
"""Stand-in for the Klotho Tracker support website, http://supportsite.example.

Serves the files of a folder (by default the one this script is in) on 127.0.0.1 to proxy-style
requests (GET http://supportsite.example/software/...), so the tracker and the updater reach it
when started with http_proxy=http://127.0.0.1:PORT. The host of the request is not looked at.

    python3 server.py PORT [FOLDER]
"""
import functools
import http.server
import os
import sys
import urllib.parse


class Handler(http.server.SimpleHTTPRequestHandler):
    def do_GET(self):
        self.path = urllib.parse.urlsplit(self.path).path
        super().do_GET()


folder = sys.argv[2] if len(sys.argv) > 2 else os.path.dirname(os.path.abspath(__file__))
server = http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), functools.partial(Handler, directory=folder))
server.serve_forever()
