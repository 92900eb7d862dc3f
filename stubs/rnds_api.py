#!/usr/bin/env python3
"""Stand-in for the RNDS API server (Constant.ServidorRnds), which can't be reached here.
Usage: rnds_api.py PORT. Listens on 127.0.0.1 and keeps the bundles in memory:
POST /api/v1/Bundle, GET /api/v1/Bundle/{key}, GET /api/v1/ResponseBundle/{key}."""
import json
import sys
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

bundles = {}


def get(node, *path):
    for step in path:
        try:
            node = node[step]
        except (KeyError, IndexError, TypeError):
            return None
    return node


def verdict(bundle):
    obs = get(bundle, "entry", 0, "resource")
    checks = {
        "LOINC code": any(get(c, "system") == "http://loinc.org" and get(c, "code")
                          for c in get(obs, "code", "coding") or []),
        "subject identifier": get(obs, "subject", "identifier", "value"),
        "performer identifier": any(get(p, "identifier", "value") for p in get(obs, "performer") or []),
        "value": get(obs, "valueString") or any(get(c, "valueQuantity", "value") is not None
                                               for c in get(obs, "component") or []),
    }
    missing = [name for name, ok in checks.items() if not ok]
    return {"integrated": not missing, "message": "missing: " + ", ".join(missing) if missing else "integrated"}


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if not (self.headers.get("customerKey") and self.headers.get("requestCode")):
            return self.answer(401, {"message": "customerKey and requestCode are required"})
        try:
            bundle = json.loads(body)
        except ValueError:
            bundle = None
        if get(bundle, "resourceType") != "Bundle":
            return self.answer(400, {"message": "the body is not a Bundle"})
        key = uuid.uuid4().hex
        bundles[key] = bundle
        self.answer(201, {"bundleKey": key})

    def do_GET(self):
        for prefix, view in (("/api/v1/Bundle/", dict), ("/api/v1/ResponseBundle/", verdict)):
            key = self.path[len(prefix):] if self.path.startswith(prefix) else None
            if key in bundles:
                return self.answer(200, view(bundles[key]))
        self.answer(404, {"message": "unknown bundle"})


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
