#!/usr/bin/env python3
"""Stand-in for the accounts package's SData service on localhost:5493.

GET .../tradingAccounts, .../commodities or .../bankAccounts with
where=reference eq '<ref>' answers {"$resources":[{"$uuid":"<guid>"}]}, the guid derived from
the resource and the reference, and no resources for an empty reference.
POST .../salesInvoices or .../salesCredits answers 201 and keeps the posted document as
<folder>/<resource>-<random hex>.xml.

Usage: sdata_service.py FOLDER [PORT]
"""
import json
import os
import re
import sys
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

LOOKUPS = {"tradingaccounts", "commodities", "bankaccounts"}
POSTS = {"salesinvoices", "salescredits"}
WHERE = re.compile(r"^\s*reference\s+eq\s+'(.*)'\s*$", re.S)
folder = sys.argv[1]


class Handler(BaseHTTPRequestHandler):
    def resource(self):
        path = urlsplit(self.path).path.rstrip("/")
        return path.rsplit("/", 1)[-1].lower()

    def answer(self, status, body, content_type):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        resource = self.resource()
        if resource not in LOOKUPS:
            self.answer(404, "no resource " + resource, "text/plain")
            return
        where = parse_qs(urlsplit(self.path).query).get("where", [""])[0]
        match = WHERE.match(where)
        reference = match.group(1).replace("''", "'") if match else ""
        resources = []
        if reference:
            guid = uuid.uuid5(uuid.NAMESPACE_URL, resource + "/" + reference)
            resources.append({"$uuid": str(guid)})
        self.answer(200, json.dumps({"$resources": resources}), "application/json")

    def do_POST(self):
        resource = self.resource()
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if resource not in POSTS:
            self.answer(404, "no resource " + resource, "text/plain")
            return
        name = os.path.join(folder, "%s-%s.xml" % (resource, uuid.uuid4().hex))
        with open(name, "wb") as f:
            f.write(body)
        self.answer(201, "", "application/atom+xml")

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    os.makedirs(folder, exist_ok=True)
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 5493
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
