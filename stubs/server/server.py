#!/usr/bin/env python3
"""Stand-in server for what the project talks to and can't have here: the SDK's account API,
log and analytics endpoints and pay page, and an HTTP file server for the update and download
engines. Python 3 standard library only.

    python3 server.py [--port N] [--root FOLDER]

Prints "listening on <port>" once it accepts requests. The SDK reaches it through the standard
proxy setting (http_proxy=http://127.0.0.1:<port>): the request line then carries the whole URL.
Files under FOLDER are served for any path no other handler takes, with Range requests answered
as HTTP does. GET /_stub/recorded lists the requests that the account API, log and analytics
handlers kept (with the "Signature" header of those that carry one).
"""
import argparse
import importlib
import json
import os
import posixpath
import sys
import threading
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

# (path prefix, function(handler, method, url, body) -> bool): each module beside this file that
# has a ROUTES list adds its own; a function that returns False passes the request on.
ROUTES = []
RECORDED = []
RECORD_LOCK = threading.Lock()


def record(kind, url, body, signature=None):
    entry = {"kind": kind, "url": url, "body": body}
    if signature:
        entry["signature"] = signature
    with RECORD_LOCK:
        RECORDED.append(entry)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    root = None

    def log_message(self, fmt, *args):
        sys.stderr.write("%s %s\n" % (self.command, self.path))

    def send_body(self, status, body, content_type="application/json; charset=utf-8", headers=None):
        if isinstance(body, str):
            body = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        for k, v in (headers or {}).items():
            self.send_header(k, v)
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def record(self, kind, url, body):
        record(kind, url, body, self.headers.get("Signature"))

    def send_json(self, obj, status=200):
        self.send_body(status, json.dumps(obj, ensure_ascii=False))

    def handle_any(self):
        url = urllib.parse.urlsplit(self.path)
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length) if length else b""
        if url.path == "/_stub/recorded":
            with RECORD_LOCK:
                return self.send_json(list(RECORDED))
        for prefix, fn in ROUTES:
            if url.path.startswith(prefix) and fn(self, self.command, url, body):
                return
        if self.root and self.command in ("GET", "HEAD"):
            return self.send_file(url.path)
        self.send_body(404, "not found", "text/plain")

    def send_file(self, path):
        rel = posixpath.normpath(urllib.parse.unquote(path)).lstrip("/")
        full = os.path.join(self.root, *[p for p in rel.split("/") if p not in ("", ".", "..")])
        if not os.path.isfile(full):
            return self.send_body(404, "not found", "text/plain")
        size = os.path.getsize(full)
        start, end, status = 0, size - 1, 200
        rng = self.headers.get("Range")
        if rng and rng.startswith("bytes="):
            first, _, last = rng[6:].split(",")[0].partition("-")
            if first:
                start = int(first)
                end = int(last) if last else size - 1
            elif last:
                start = max(0, size - int(last))
            end = min(end, size - 1)
            if start > end:
                return self.send_body(416, "", "text/plain", {"Content-Range": "bytes */%d" % size})
            status = 206
        with open(full, "rb") as f:
            f.seek(start)
            data = f.read(end - start + 1)
        headers = {"Accept-Ranges": "bytes"}
        if status == 206:
            headers["Content-Range"] = "bytes %d-%d/%d" % (start, end, size)
        self.send_body(status, data, "application/octet-stream", headers)

    do_GET = do_POST = do_PATCH = do_PUT = do_DELETE = do_HEAD = handle_any


def load_routes():
    here = os.path.dirname(os.path.abspath(__file__))
    sys.path.insert(0, here)
    for name in sorted(os.listdir(here)):
        if name.endswith(".py") and name != "server.py":
            module = importlib.import_module(name[:-3])
            ROUTES.extend(getattr(module, "ROUTES", []))


def main():
    load_routes()
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8800)
    parser.add_argument("--root", default=None, help="folder of files to serve")
    args = parser.parse_args()
    Handler.root = os.path.abspath(args.root) if args.root else None
    httpd = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    httpd.daemon_threads = True
    print("listening on %d" % httpd.server_address[1], flush=True)
    httpd.serve_forever()


if __name__ == "__main__":
    main()
