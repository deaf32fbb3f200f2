#!/usr/bin/env python3
# Stand-in for the vCenter plugin service the VSA plugin talks to (Integration:VCenter:PluginEndpoint). It is
# no vCenter: it keeps the plugin's default vCenter user and the environment changes it was told about in a
# JSON state file, $LANROLIA_VCENTER_STATE/vcenter.json (default <temp folder>/vcenter-state), and reports
# itself as installed on the vCenter named by --vcenter-ip. Usage: vcenter_plugin.py --port N [--vcenter-ip IP]
import argparse
import json
import os
import tempfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

STATE_DIR = os.environ.get("LANROLIA_VCENTER_STATE", os.path.join(tempfile.gettempdir(), "vcenter-state"))
STATE_FILE = os.path.join(STATE_DIR, "vcenter.json")
VERSION = "1.0.0"


def load():
    if os.path.exists(STATE_FILE):
        with open(STATE_FILE) as f:
            return json.load(f)
    return {"defaultUser": None, "environmentChanges": [], "preparedForUpgrade": False}


def save(state):
    os.makedirs(STATE_DIR, exist_ok=True)
    with open(STATE_FILE, "w") as f:
        json.dump(state, f, indent=1)


class Handler(BaseHTTPRequestHandler):
    def answer(self, code, body=None):
        data = b"" if body is None else json.dumps(body).encode()
        self.send_response(code)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def body(self):
        length = int(self.headers.get("Content-Length") or 0)
        try:
            return json.loads(self.rfile.read(length) or b"null")
        except ValueError:
            return None

    def do_GET(self):
        state = load()
        if self.path == "/api/v1/pluginInfo":
            ip = self.server.vcenter_ip
            self.answer(200, {"status": "installed", "version": VERSION, "vCenterIp": ip, "vCenterAltIP": [],
                              "vCenterFQDN": None, "vCenterPreferFqdn": False,
                              "vCenterPluginUrl": "https://%s/ui/app/plugin" % ip})
        elif self.path == "/api/v1/defaultVCenterUser":
            user = state["defaultUser"]
            self.answer(200, user) if user else self.answer(404, "No default vCenter user is set")
        else:
            self.answer(404, "Unknown route %s" % self.path)

    def do_PUT(self):
        if self.path != "/api/v1/defaultVCenterUser":
            return self.answer(404, "Unknown route %s" % self.path)
        user = {k.lower(): v for k, v in (self.body() or {}).items()}
        if not user.get("login") or not user.get("password"):
            return self.answer(400, "Login and password are required")
        state = load()
        # the password stays as it came (the service sends it Base64-encoded and reads it back so)
        state["defaultUser"] = {"login": user["login"], "password": user["password"]}
        save(state)
        self.answer(200)

    def do_POST(self):
        state = load()
        if self.path == "/api/v1/environmentChanged":
            state["environmentChanges"].append(self.body())
        elif self.path == "/api/v1/prepareForUpgrade":
            state["preparedForUpgrade"] = True
        else:
            return self.answer(404, "Unknown route %s" % self.path)
        save(state)
        self.answer(200)

    def log_message(self, fmt, *args):
        pass


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, required=True)
    parser.add_argument("--vcenter-ip", default="127.0.0.1")
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.vcenter_ip = args.vcenter_ip
    server.serve_forever()


if __name__ == "__main__":
    main()
