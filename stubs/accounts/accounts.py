#!/usr/bin/env python3
# Stand-in for the Linux account tools the VSA service runs (useradd, userdel, usermod, groupmod,
# passwd, chfn, lslogins) and for PAM (pam_auth.py): the accounts are kept in
# $LANROLIA_ACCOUNTS_STATE/users.json, passwords as SHA-512 crypt hashes made by openssl.
import base64, json, os, subprocess, sys

STATE = os.path.join(os.environ.get("LANROLIA_ACCOUNTS_STATE", "/tmp/lanrolia-accounts"), "users.json")


def load():
    try:
        with open(STATE) as f:
            return json.load(f)
    except FileNotFoundError:
        # A host always has root (lslogins -u lists it).
        return {"root": {"uid": 0, "gid": 0, "home": "/root", "shell": "/bin/bash", "gecos": "root", "hash": "!"}}


def save(users):
    os.makedirs(os.path.dirname(STATE), exist_ok=True)
    with open(STATE, "w") as f:
        json.dump(users, f, indent=1)


def crypt(password, salt=None):
    args = ["openssl", "passwd", "-6"] + (["-salt", salt] if salt else []) + ["-stdin"]
    return subprocess.run(args, input=password, capture_output=True, text=True, check=True).stdout.strip()


def fail(code, message):
    print(message, file=sys.stderr)
    sys.exit(code)


def options(args, flags):
    """Splits the arguments into option values (for flags taking one) and the rest."""
    values, rest, i = {}, [], 0
    while i < len(args):
        if args[i] in flags:
            values[args[i]] = args[i + 1]
            i += 2
        else:
            if args[i].startswith("-"):
                values[args[i]] = True
            else:
                rest.append(args[i])
            i += 1
    return values, rest


def useradd(args):
    opts, rest = options(args, {"-s", "-p", "-c", "-d", "-g", "-G"})
    users, name = load(), rest[-1]
    if name in users:
        fail(9, f"useradd: user '{name}' already exists")
    uid = max([u["uid"] for u in users.values()] + [999]) + 1
    users[name] = {"uid": uid, "gid": uid, "home": opts.get("-d", f"/home/{name}"),
                   "shell": opts.get("-s", "/bin/sh"), "gecos": opts.get("-c", ""), "hash": opts.get("-p", "!")}
    save(users)


def userdel(args):
    _, rest = options(args, set())
    users, name = load(), rest[-1]
    if name not in users:
        fail(6, f"userdel: user '{name}' does not exist")
    del users[name]
    save(users)


def usermod(args):
    opts, rest = options(args, {"-l", "-d", "-s", "-c"})
    users, name = load(), rest[-1]
    if name not in users:
        fail(6, f"usermod: user '{name}' does not exist")
    if "-l" in opts and opts["-l"] != name:
        if opts["-l"] in users:
            fail(9, f"usermod: user '{opts['-l']}' already exists")
        users[opts["-l"]] = users.pop(name)
        name = opts["-l"]
    for flag, key in (("-d", "home"), ("-s", "shell"), ("-c", "gecos")):
        if flag in opts:
            users[name][key] = opts[flag]
    save(users)


def groupmod(args):
    opts, rest = options(args, {"-n"})
    if rest[-1] not in load() and opts.get("-n") not in load():
        fail(6, f"groupmod: group '{rest[-1]}' does not exist")


def passwd(args):
    users, name = load(), args[-1]
    if name not in users:
        fail(1, f"passwd: user '{name}' does not exist")
    lines = sys.stdin.read().split("\n")
    if len(lines) < 2 or lines[0] != lines[1]:
        fail(10, "passwd: Authentication token manipulation error")
    users[name]["hash"] = crypt(lines[0])
    save(users)


def chfn(args):
    opts, rest = options(args, {"-f", "-o"})
    users, name = load(), rest[-1]
    if name not in users:
        fail(1, f"chfn: user '{name}' does not exist")
    fields = (users[name]["gecos"].split(",") + [""] * 5)[:5]
    if "-f" in opts:
        fields[0] = opts["-f"]
    if "-o" in opts:
        fields[4] = opts["-o"]
    users[name]["gecos"] = ",".join(fields)
    save(users)


def lslogins(args):
    opts, rest = options(args, {"-o", "-l"})
    users = load()
    names = [opts["-l"]] if "-l" in opts else sorted(users, key=lambda n: users[n]["uid"])
    columns = opts.get("-o", "user,uid").split(",")
    values = {"user": lambda n, u: n, "uid": lambda n, u: u["uid"], "gid": lambda n, u: u["gid"],
              "homedir": lambda n, u: u["home"], "shell": lambda n, u: u["shell"], "gecos": lambda n, u: u["gecos"],
              "pwd-empty": lambda n, u: int(u["hash"] == "")}
    for name in names:
        if name in users:
            print(" ".join(f'{c.upper()}="{values[c](name, users[name])}"' for c in columns))


def pam_auth(args):
    users = load()
    name, password = (base64.b64decode(a).decode() for a in sys.stdin.read().split()[:2])
    stored = users.get(name, {}).get("hash", "!")
    ok = stored.startswith("$6$") and crypt(password, stored.split("$")[2]) == stored
    print("True" if ok else "False")


if __name__ == "__main__":
    tool = os.path.basename(sys.argv[0]).replace(".py", "")
    {"useradd": useradd, "userdel": userdel, "usermod": usermod, "groupmod": groupmod, "passwd": passwd,
     "chfn": chfn, "lslogins": lslogins, "pam_auth": pam_auth}[tool](sys.argv[1:])
