#!/usr/bin/env python3
# Stand-in for the appliance's RDMA support script (not part of the repository). It is run as
# "<assembly folder>/Scripts/Network/RDMA/rdma_support.py get" by SpdkRdmaSupportInfoProvider and
# prints one JSON status report: {"type": "Status.1.0", "status": "Completed" | "ERROR",
# "result": "<JSON text>"}; on success the result text is the list
# [{"adapter_name": ..., "rdma_support": true|false}] of the host's network adapters (from
# $LANROLIA_SYSFS_NET, default /sys/class/net); an adapter supports RDMA when its device has an
# infiniband (RDMA verbs) entry. On a failure the result text is the error message.
import json
import os
import sys

NET_DIR = os.environ.get("LANROLIA_SYSFS_NET", "/sys/class/net")


def report(status, result):
    print(json.dumps({"type": "Status.1.0", "status": status, "result": result}))


def get():
    adapters = []
    for name in sorted(os.listdir(NET_DIR)):
        if name == "lo":
            continue
        rdma = os.path.isdir(os.path.join(NET_DIR, name, "device", "infiniband"))
        adapters.append({"adapter_name": name, "rdma_support": rdma})
    return adapters


def main(argv):
    if len(argv) < 2 or argv[1] != "get":
        report("ERROR", "Unknown command: " + " ".join(argv[1:]))
        return 0
    try:
        report("Completed", json.dumps(get()))
    except OSError as e:
        report("ERROR", str(e))
    return 0


if __name__ == "__main__":
    sys.exit(main(sys.argv))
