#!/usr/bin/env python3
# Stand-in for the SPDK NVMe-oF target service that the Spdk.Client scripts (010) drive. It keeps
# the service state in <service path>/spdk_state.json: whether the target runs, the hugepage memory
# it was started with, its transport, and the configuration it was started with, which is the JSON
# config file <service path>/spdk_config.json ({"subsystems": [{"subsystem": ..., "config": [...]}]}),
# as an SPDK target loads it at start. Used by the *.sh scripts of this folder:
#   start <svc> <memory MB> | stop <svc> | transport <svc> <"TCP"|"RDMA"> | config <svc>
import json
import os
import sys


def state_path(svc):
    return os.path.join(svc, "spdk_state.json")


def load(svc):
    try:
        with open(state_path(svc)) as f:
            return json.load(f)
    except FileNotFoundError:
        return {"running": False}


def save(svc, state):
    os.makedirs(svc, exist_ok=True)
    with open(state_path(svc), "w") as f:
        json.dump(state, f)


def fail(message):
    print("Error: " + message)
    sys.exit(1)


def main(cmd, svc, *args):
    state = load(svc)
    if cmd == "start":
        if state.get("running"):
            print("Initialization failed: target already runs", file=sys.stderr)
            sys.exit(1)
        config_file = os.path.join(svc, "spdk_config.json")
        config = {"subsystems": []}
        if os.path.exists(config_file):
            with open(config_file) as f:
                config = json.load(f)
        save(svc, {"running": True, "memory_mb": int(args[0]), "transports": [], "config": config})
    elif cmd == "stop":
        state["running"] = False
        save(svc, state)
    elif not state.get("running"):
        fail("SPDK target is not running")
    elif cmd == "transport":
        transport = args[0].strip("\"")
        if transport in state["transports"]:
            fail("Transport type %s already exists" % transport)
        state["transports"].append(transport)
        save(svc, state)
    elif cmd == "config":
        print(json.dumps(state["config"]))
    else:
        fail("unknown command " + cmd)


if __name__ == "__main__":
    main(*sys.argv[1:])
