#!/usr/bin/env python3
# Stand-in for the command agent on an SPDK target host that the Http command executors
# (Spdk.Client.CommandExecutor.Http.RequestExecutor, 031 SPDK/CommandExecutor/Http) post to: it
# takes a CommandDescriptor {"Command", "SudoPassword", "ElevantPriveleges"} as JSON (any letter case), runs the
# command with bash and answers a CommandResult {"ExitCode", "StdOut", "StdError"}.
# Usage: command_server.py <port>   (listens on 127.0.0.1)
import json
import subprocess
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        # Member names are matched without regard to case (the client may send camelCase).
        body = json.loads(self.rfile.read(int(self.headers["Content-Length"])))
        descriptor = {key.lower(): value for key, value in body.items()}
        command = descriptor.get("command") or ""
        if descriptor.get("elevantpriveleges"):
            command = "sudo -S -p '' bash -c " + "'" + command.replace("'", "'\\''") + "'"
        run = subprocess.run(["bash", "-c", command], capture_output=True, text=True,
                             input=(descriptor.get("sudopassword") or "") + "\n")
        body = json.dumps({"ExitCode": run.returncode, "StdOut": run.stdout.rstrip("\n"),
                           "StdError": run.stderr.rstrip("\n")}).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
