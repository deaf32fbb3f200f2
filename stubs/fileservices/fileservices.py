#!/usr/bin/env python3
# Stand-in for the appliance's file-services scripts (the VSA plugin runs them from the folder set by
# FileServices:ScriptsPath, default /opt/miverel/miverel-mgmt-scripts/fileservices). It configures no
# Samba or NFS server: the shares, reservations and the SMB host name are kept in a JSON state file,
# $LANROLIA_FILESHARES_STATE/fileshares.json (default <temp folder>/fileshares-state). Each script reads its
# JSON parameters on standard input and writes {"type": "Status.1.0", "status": ..., "result": [...]}.
import datetime
import json
import os
import socket
import sys
import tempfile
import uuid

STATE_DIR = os.environ.get("LANROLIA_FILESHARES_STATE", os.path.join(tempfile.gettempdir(), "fileshares-state"))
STATE_FILE = os.path.join(STATE_DIR, "fileshares.json")
RESERVATION_MINUTES = 5
TYPE_SMB = "file_share_info_smb.1.0"
TYPE_NFS = "file_share_info_nfs.1.0"


class ScriptError(Exception):
    def __init__(self, code, message, custom=None):
        super().__init__(message)
        self.code, self.message, self.custom = code, message, custom


def load():
    if not os.path.exists(STATE_FILE):
        return {"shares": [], "reservations": [], "hostname": None}
    with open(STATE_FILE) as f:
        return json.load(f)


def save(state):
    os.makedirs(STATE_DIR, exist_ok=True)
    tmp = STATE_FILE + ".tmp"
    with open(tmp, "w") as f:
        json.dump(state, f, indent=1)
    os.replace(tmp, STATE_FILE)


def hostname(state):
    return state.get("hostname") or socket.gethostname()


def read_params(required=True):
    text = sys.stdin.read() if not sys.stdin.isatty() else ""
    if not text.strip():
        if required:
            raise ScriptError(400, "No parameters given")
        return {}
    try:
        return json.loads(text)
    except ValueError as e:
        raise ScriptError(400, "Parameters are not valid JSON", str(e))


def find(state, uid):
    share = next((s for s in state["shares"] if s["fileShareUid"] == uid), None)
    if share is None:
        raise ScriptError(404, "Share %s not found" % uid)
    return share


def live_reservations(state):
    now = datetime.datetime.utcnow().isoformat()
    state["reservations"] = [r for r in state["reservations"] if r["expirationDatTime"] > now]
    return state["reservations"]


def info(state, share):
    """The share as get_shares_list reports it (FileShareInfoSMB / FileShareInfoNFS)."""
    host = hostname(state)
    res = dict(share)
    res["objectType"] = TYPE_SMB if share["fileShareType"] == "SMB" else TYPE_NFS
    res["owner"] = host
    res["fileShareState"] = "Active" if os.path.isdir(share["pathOnVolume"]) else "Incomplete"
    res["networkPath"] = ["\\\\%s\\%s" % (host, share["fileShareName"])] if share["fileShareType"] == "SMB" \
        else ["%s:%s" % (host, share["pathOnVolume"])]
    try:
        st = os.statvfs(share["pathOnVolume"])
        res["freeCapacityBytes"] = st.f_bavail * st.f_frsize
        res["usedCapacityBytes"] = (st.f_blocks - st.f_bfree) * st.f_frsize
    except OSError:
        res["freeCapacityBytes"] = res["usedCapacityBytes"] = None
    return res


def share_path(params):
    path = params.get("pathOnVolume")
    if not path or not path.startswith("/"):
        raise ScriptError(400, "Path on volume must be an absolute path")
    return os.path.normpath(path)


def check_name(state, params, uid=None):
    name = (params.get("fileShareName") or "").strip()
    if not name or any(c in name for c in "\\/[]:|<>+=;,*?\""):
        raise ScriptError(400, "Invalid share name '%s'" % name)
    for s in state["shares"]:
        if s["fileShareUid"] != uid and s["fileShareType"] == params["fileShareType"] and s["fileShareName"].lower() == name.lower():
            raise ScriptError(409, "Share '%s' already exists" % name)
    return name


def get_defaults(state, _):
    return [{"objectType": "file_share_defaults.1.0", "availableFileShareTypes": ["SMB", "NFS"]}]


def get_shares_list(state, _):
    return [info(state, s) for s in state["shares"]]


def get_local_shares(state, _):
    return [{"objectType": "file_share_local_info.1.0", "nodeId": s.get("nodeId"), "fileShareUid": s["fileShareUid"],
             "fileShareType": s["fileShareType"], "fileShareName": s["fileShareName"], "volumeName": s.get("volumeName"),
             "poolName": s.get("poolName"), "pathOnVolume": s["pathOnVolume"], "owner": hostname(state)}
            for s in state["shares"]]


def create_share(state, params):
    if params.get("fileShareType") not in ("SMB", "NFS"):
        raise ScriptError(405, "Unknown share type '%s'" % params.get("fileShareType"))
    name = check_name(state, params)
    path = share_path(params)
    if any(s["pathOnVolume"] == path and s["fileShareType"] == params["fileShareType"] for s in state["shares"]):
        raise ScriptError(409, "Path '%s' is already shared" % path)
    os.makedirs(path, exist_ok=True)
    share = {"nodeId": params.get("nodeId"), "fileShareUid": str(uuid.uuid4()), "fileShareName": name,
             "fileShareType": params["fileShareType"], "volumeName": params.get("volumeName"),
             "pathOnVolume": path, "accessSettings": params.get("accessSettings")}
    state["shares"].append(share)
    save(state)
    return [info(state, share)]


def update_share(state, params):
    share = find(state, params.get("fileShareUid"))
    code = params.get("reservationCode")
    held = [r for r in live_reservations(state) if r["fileShareType"] == share["fileShareType"]]
    if held and code not in [r["reservationCode"] for r in held]:
        raise ScriptError(400, "The %s shares are reserved for update by another session" % share["fileShareType"])
    if params.get("fileShareName"):
        share["fileShareName"] = check_name(state, dict(params, fileShareType=share["fileShareType"]), share["fileShareUid"])
    if params.get("pathOnVolume"):
        share["pathOnVolume"] = share_path(params)
        os.makedirs(share["pathOnVolume"], exist_ok=True)
    for key in ("volumeName", "accessSettings"):
        if params.get(key) is not None:
            share[key] = params[key]
    save(state)
    return [info(state, share)]


def delete_share(state, params):
    share = find(state, params.get("fileShareUid"))
    if not params.get("forced") and any(r["fileShareType"] == share["fileShareType"] for r in live_reservations(state)):
        raise ScriptError(409, "Share '%s' is in use: its shares are reserved for update" % share["fileShareName"])
    state["shares"].remove(share)
    save(state)
    return []


def create_reserve(state, params):
    kind = params.get("fileShareType")
    if params.get("reservationType", "FileShareUpdate") != "FileShareUpdate" or kind not in ("SMB", "NFS"):
        raise ScriptError(405, "Unknown reservation")
    for r in live_reservations(state):
        if r["fileShareType"] == kind and r["reservationCode"] != params.get("reservationCode"):
            raise ScriptError(409, "The %s shares are already reserved" % kind)
    state["reservations"] = [r for r in state["reservations"] if r["fileShareType"] != kind]
    res = {"objectType": "file_share_reservation_info.1.0", "nodeId": params.get("nodeId"),
           "reservationType": "FileShareUpdate", "reservationCode": params.get("reservationCode") or str(uuid.uuid4()),
           "fileShareType": kind,
           "expirationDatTime": (datetime.datetime.utcnow() + datetime.timedelta(minutes=RESERVATION_MINUTES)).isoformat()}
    state["reservations"].append(res)
    save(state)
    return [res]


def check_reserve(state, _):
    kinds = [r["fileShareType"] for r in live_reservations(state)]
    return [{"SMB": "SMB" in kinds, "NFS": "NFS" in kinds}]


def delete_reserve(state, params):
    before = len(state["reservations"])
    state["reservations"] = [r for r in state["reservations"] if r["reservationCode"] != params.get("reservationCode")]
    if len(state["reservations"]) == before:
        raise ScriptError(404, "Reservation %s not found" % params.get("reservationCode"))
    save(state)
    return []


def edit_smb_config(state, params):
    if not params.get("hostname"):
        raise ScriptError(500, "No host name given")
    state["hostname"] = params["hostname"]
    save(state)
    return []


def _smb_users(state, change):
    for s in state["shares"]:
        acc = s.get("accessSettings") or {}
        if s["fileShareType"] == "SMB" and acc.get("usersAccess") is not None:
            acc["usersAccess"] = [u for u in (change(dict(u)) for u in acc["usersAccess"]) if u]
    save(state)
    return []


def rename_smb_user(state, params):
    old, new = params.get("userName"), params.get("newUserName")
    if not old or not new:
        raise ScriptError(400, "User names are required")
    return _smb_users(state, lambda u: dict(u, userLogin=new) if u.get("userLogin") == old else u)


def delete_smb_user(state, params):
    name = params.get("userName")
    if not name:
        raise ScriptError(400, "User name is required")
    return _smb_users(state, lambda u: None if u.get("userLogin") == name else u)


NO_PARAMS = ("get_defaults", "get_shares_list", "get_local_shares", "check_reserve")


def main(command):
    try:
        state = load()
        result = globals()[command](state, read_params(command not in NO_PARAMS))
        out = {"type": "Status.1.0", "status": "Completed", "result": result}
    except ScriptError as e:
        out = {"type": "Status.1.0", "status": "Failed",
               "result": [{"code": e.code, "message": e.message, "customData": e.custom}]}
    except Exception as e:
        out = {"type": "Status.1.0", "status": "Failed", "result": [{"code": 500, "message": str(e), "customData": None}]}
    print(json.dumps(out))
    return 0 if out["status"] == "Completed" else 1


if __name__ == "__main__":
    sys.exit(main(sys.argv[1]))
