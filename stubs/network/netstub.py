# Stand-in for the host network tools that 004 (LanroLia.NetworkManager.Network) runs: nmcli,
# ethtool, iface_params, hostname and arping (031's Arping), and for the adapter-role scripts that 043's
# NetworkAdapterRoleProvider runs (get_/set_mgmt_ip, get_/set_iscsi_ip, get_/set_replica_ip). The scripts in bin/ are put on PATH by the start command;
# adapters, connection profiles and the host name are kept in a JSON file in the state folder
# named by LANROLIA_NETWORK_STATE (default: /tmp/lanrolia-network). On first use the state is
# filled from this machine's /sys/class/net and `ip -o -4 addr`; nothing on the machine is changed.
import base64
import fcntl
import ipaddress
import json
import os
import socket
import subprocess
import sys

STATE_DIR = os.environ.get("LANROLIA_NETWORK_STATE") or "/tmp/lanrolia-network"
STATE_FILE = os.path.join(STATE_DIR, "network.json")

DEVICE_STATES = {10: "unmanaged", 20: "unavailable", 30: "disconnected", 100: "connected"}


def _read(path, default=""):
    try:
        with open(path) as f:
            return f.read().strip()
    except OSError:
        return default


def _initial_state():
    addrs = {}
    try:
        out = subprocess.run(["ip", "-o", "-4", "addr", "show"], capture_output=True, text=True).stdout
        for line in out.splitlines():
            parts = line.split()
            if len(parts) >= 4 and parts[2] == "inet":
                addrs.setdefault(parts[1], []).append(parts[3])
    except OSError:
        pass
    gateway = ""
    try:
        out = subprocess.run(["ip", "-4", "route", "show", "default"], capture_output=True, text=True).stdout.split()
        if "via" in out:
            gateway = out[out.index("via") + 1]
    except OSError:
        pass

    state = {"hostname": socket.gethostname(), "devices": {}, "connections": {}}
    net = "/sys/class/net"
    names = sorted(os.listdir(net)) if os.path.isdir(net) else ["lo"]
    for name in names:
        loopback = name == "lo" or _read(os.path.join(net, name, "type")) == "772"
        up = _read(os.path.join(net, name, "operstate"), "up") in ("up", "unknown")
        dev = {
            "type": "loopback" if loopback else "ethernet",
            "mtu": int(_read(os.path.join(net, name, "mtu"), "1500") or 1500),
            "state": 100 if up else 30,
            "product": "" if loopback else "Ethernet controller",
            "mac": _read(os.path.join(net, name, "address"), "00:00:00:00:00:00").upper(),
            "connection": "",
            "ip4": {"addresses": addrs.get(name, []), "gateway": "", "dns": []},
            "ethtool": {"port": "Twisted Pair", "duplex": "Full",
                        "supported": ["10baseT/Half", "10baseT/Full", "100baseT/Half", "100baseT/Full", "1000baseT/Full"],
                        "advertised": ["1000baseT/Full"], "speed": 1000},
        }
        if not loopback:
            con = "Wired connection " + name
            dev["connection"] = con
            dev["ip4"]["gateway"] = gateway if addrs.get(name) else ""
            state["connections"][con] = {
                "type": "802-3-ethernet", "device": name,
                "method": "manual" if addrs.get(name) else "auto",
                "addresses": list(addrs.get(name, [])), "gateway": dev["ip4"]["gateway"], "dns": [],
                "autoconnect": "yes", "mtu": "auto",
            }
        state["devices"][name] = dev
    return state


class State:
    """The state file, locked for the life of one command."""

    def __enter__(self):
        os.makedirs(STATE_DIR, exist_ok=True)
        self._lock = open(STATE_FILE + ".lock", "w")
        fcntl.flock(self._lock, fcntl.LOCK_EX)
        if os.path.exists(STATE_FILE):
            with open(STATE_FILE) as f:
                self.data = json.load(f)
        else:
            self.data = _initial_state()
            self.save()
        return self

    def save(self):
        tmp = STATE_FILE + ".tmp"
        with open(tmp, "w") as f:
            json.dump(self.data, f, indent=1)
        os.replace(tmp, STATE_FILE)

    def __exit__(self, *exc):
        fcntl.flock(self._lock, fcntl.LOCK_UN)
        self._lock.close()


def _fail(msg, code=1):
    sys.stderr.write(msg + "\n")
    return code


def _check_addresses(values):
    for v in values:
        ipaddress.IPv4Interface(v) if "/" in v else ipaddress.IPv4Address(v)


def _split_list(value):
    return [v.strip() for v in value.replace(" ", ",").split(",") if v.strip()]


def _apply_connection(state, con_name):
    """What `nmcli connection up` does: the device takes the profile's settings."""
    con = state["connections"][con_name]
    dev = state["devices"][con["device"]]
    dev["connection"] = con_name
    dev["state"] = 100
    if con["method"] == "manual":
        dev["ip4"] = {"addresses": list(con["addresses"]), "gateway": con["gateway"], "dns": list(con["dns"])}
    elif con["method"] == "disabled":
        dev["ip4"] = {"addresses": [], "gateway": "", "dns": []}
    if con["mtu"] != "auto":
        dev["mtu"] = int(con["mtu"])


# ---------------------------------------------------------------- nmcli

def _escape(value):
    return str(value).replace("\\", "\\\\").replace(":", "\\:")


def _device_fields(name, dev):
    fields = {
        "GENERAL.DEVICE": name,
        "GENERAL.TYPE": dev["type"],
        "GENERAL.CONNECTION": dev["connection"] if dev["state"] == 100 else "",
        "GENERAL.MTU": str(dev["mtu"]),
        "GENERAL.STATE": "%d (%s)" % (dev["state"], DEVICE_STATES.get(dev["state"], "unknown")),
        "GENERAL.PRODUCT": dev["product"],
    }
    if dev["state"] == 100 and dev["ip4"]["addresses"]:
        fields["IP4.ADDRESS"] = " | ".join(dev["ip4"]["addresses"])
        fields["IP4.GATEWAY"] = dev["ip4"]["gateway"]
        fields["IP4.DNS"] = " | ".join(dev["ip4"]["dns"])
    return fields


def _connection_fields(name, con):
    return {
        "connection.id": name,
        "connection.type": con["type"],
        "connection.interface-name": con["device"],
        "connection.autoconnect": con["autoconnect"],
        "ipv4.method": con["method"],
        "ipv4.addresses": ", ".join(con["addresses"]),
        "ipv4.gateway": con["gateway"],
        "ipv4.dns": ",".join(con["dns"]),
        con["type"] + ".mtu": con["mtu"],
    }


def _print_fields(fields, wanted):
    for key in wanted:
        if key in fields:
            print(_escape(fields[key]))


def nmcli(args):
    get_fields = None
    while args and args[0].startswith("-"):
        opt = args.pop(0)
        if opt in ("-g", "--get-values"):
            get_fields = args.pop(0).split(",")
        elif opt in ("-t", "--terse"):
            pass
        else:
            return _fail("Error: Option '%s' is unknown." % opt, 2)
    if not args:
        return _fail("Error: missing command.", 2)

    with State() as st:
        state = st.data
        obj, rest = args[0], args[1:]
        if obj in ("general", "g") and rest and rest[0] == "hostname":
            if len(rest) > 1:
                state["hostname"] = rest[1]
                st.save()
            else:
                print(state["hostname"])
            return 0

        if obj in ("device", "dev", "d"):
            cmd = rest[0] if rest else "status"
            if cmd == "show":
                names = [rest[1]] if len(rest) > 1 else sorted(state["devices"])
                for i, name in enumerate(names):
                    if name not in state["devices"]:
                        return _fail("Error: Device '%s' not found." % name, 10)
                    fields = _device_fields(name, state["devices"][name])
                    if i:
                        print()
                    _print_fields(fields, get_fields or list(fields))
                return 0
            if cmd in ("connect", "disconnect") and len(rest) > 1:
                name = rest[1]
                dev = state["devices"].get(name)
                if dev is None:
                    return _fail("Error: Device '%s' not found." % name, 10)
                if cmd == "connect":
                    con = dev["connection"] or next((c for c, v in state["connections"].items() if v["device"] == name), "")
                    if not con:
                        return _fail("Error: Connection activation failed: no profile for '%s'." % name, 4)
                    _apply_connection(state, con)
                else:
                    dev["state"] = 30
                st.save()
                print("Device '%s' successfully %s." % (name, "activated" if cmd == "connect" else "disconnected"))
                return 0

        if obj in ("connection", "con", "c") and rest:
            cmd = rest[0]
            name = rest[1] if len(rest) > 1 else None
            if name is not None and name not in state["connections"]:
                return _fail("Error: unknown connection '%s'." % name, 10)
            if cmd == "show" and name is not None:
                fields = _connection_fields(name, state["connections"][name])
                _print_fields(fields, get_fields or list(fields))
                return 0
            if cmd == "modify" and name is not None:
                con = state["connections"][name]
                pairs = rest[2:]
                if len(pairs) % 2:
                    return _fail("Error: value for '%s' is missing." % pairs[-1], 2)
                changed = dict(con)
                for key, value in zip(pairs[0::2], pairs[1::2]):
                    key = {"ipv4.address": "ipv4.addresses"}.get(key, key)
                    try:
                        if key == "connection.autoconnect":
                            if value not in ("yes", "no"):
                                raise ValueError("'%s' is not valid; use 'yes' or 'no'" % value)
                            changed["autoconnect"] = value
                        elif key == "ipv4.method":
                            if value not in ("auto", "manual", "disabled", "link-local", "shared"):
                                raise ValueError("invalid IPv4 method '%s'" % value)
                            changed["method"] = value
                        elif key == "ipv4.addresses":
                            vals = _split_list(value)
                            _check_addresses(vals)
                            changed["addresses"] = [str(ipaddress.IPv4Interface(v)) for v in vals]
                        elif key == "ipv4.gateway":
                            _check_addresses([value] if value else [])
                            changed["gateway"] = value
                        elif key == "ipv4.dns":
                            vals = _split_list(value)
                            _check_addresses(vals)
                            changed["dns"] = vals
                        elif key == con["type"] + ".mtu":
                            if value != "auto" and not (value.isdigit() and 0 < int(value) <= 65535):
                                raise ValueError("'%s' is not a valid MTU" % value)
                            changed["mtu"] = value
                        else:
                            raise ValueError("invalid property '%s'" % key)
                    except ValueError as e:
                        return _fail("Error: failed to modify %s: %s." % (key, e), 2)
                if changed["method"] == "manual" and not changed["addresses"]:
                    return _fail("Error: Failed to modify connection '%s': ipv4.addresses: this property cannot be empty for 'method=manual'" % name, 4)
                state["connections"][name] = changed
                st.save()
                return 0
            if cmd == "up" and name is not None:
                _apply_connection(state, name)
                st.save()
                print("Connection successfully activated")
                return 0

    return _fail("Error: argument '%s' not understood." % " ".join(args), 2)


# ---------------------------------------------------------------- ethtool

def ethtool(args):
    if len(args) != 1:
        return _fail("ethtool: bad command line argument(s)", 1)
    name = args[0]
    with State() as st:
        state = st.data
        dev = state["devices"].get(name)
        if dev is None:
            return _fail("netlink error: no device matches name (offset 24)\nnetlink error: No such device", 1)
        print("Settings for %s:" % name)
        if dev["type"] != "loopback":
            e = dev["ethtool"]
            print("\tSupported ports: [ TP ]")
            _print_modes("Supported link modes", e["supported"])
            print("\tSupported pause frame use: No")
            print("\tSupports auto-negotiation: Yes")
            _print_modes("Advertised link modes", e["advertised"])
            up = dev["state"] == 100
            print("\tSpeed: %s" % ("%dMb/s" % e["speed"] if up else "Unknown!"))
            print("\tDuplex: %s" % (e["duplex"] if up else "Unknown! (255)"))
            print("\tPort: %s" % e["port"])
            print("\tAuto-negotiation: on")
            print("\tLink detected: %s" % ("yes" if up else "no"))
        else:
            print("\tLink detected: yes")
    return 0


def _print_modes(title, modes):
    label = "\t%s:" % title
    rows = [modes[i:i + 2] for i in range(0, len(modes), 2)] or [["Not reported"]]
    for i, row in enumerate(rows):
        print("%s %s" % (label.ljust(25) if i == 0 else "\t" + " " * 23, " ".join(row)))


# ---------------------------------------------------------------- iface_params

def _adapter_record(name, dev, con):
    addr = dev["ip4"]["addresses"][0] if dev["ip4"]["addresses"] else ""
    iface = ipaddress.IPv4Interface(addr) if addr else None
    up = dev["state"] == 100
    return {
        "type": "iface_params.1.0",
        "name": name,
        "mtu": dev["mtu"],
        "operstate": "UP" if up else "DOWN",
        "flags": ["BROADCAST", "MULTICAST"] + (["UP", "LOWER_UP"] if up else []),
        "cable_state": "PLUGGED",
        "is_dhcp": bool(con and con["method"] == "auto"),
        "mac_address": dev["mac"],
        "ipv4": str(iface.ip) if iface else "",
        "dns": list(dev["ip4"]["dns"]),
        "search": [],
        "netmask_prefix": iface.network.prefixlen if iface else 0,
        "gateway": dev["ip4"]["gateway"],
        "link_speed": dev["ethtool"]["speed"] if up else None,
        "duplex": dev["ethtool"]["duplex"],
        "port_type": dev["ethtool"]["port"],
        "advertised_link_modes": dev["ethtool"]["advertised"] or "Not reported",
        "supported_link_modes": dev["ethtool"]["supported"] or "Not reported",
        "description": dev["product"],
        "master": "",
        "activation_mode": "on" if con and con["autoconnect"] == "yes" else "off",
    }


def _output(status, result):
    print(json.dumps({"type": "iface_params.1.0", "status": status, "result": result}))
    return 0 if status == "Completed" else 1


def _error(message, data=""):
    return _output("Failed", [{"type": "Error", "message": message, "customData": data}])


def iface_params(args):
    with State() as st:
        state = st.data
        if args == ["get"]:
            return _output("Completed", [
                _adapter_record(n, d, state["connections"].get(d["connection"]))
                for n, d in sorted(state["devices"].items()) if d["type"] != "loopback"])

        if len(args) == 3 and args[0] == "set" and args[1] == "-c":
            try:
                data = json.loads(base64.b64decode(args[2]).decode("utf-8"))
            except (ValueError, UnicodeDecodeError) as e:
                return _error("Invalid input", str(e))
            name = data.get("name") or ""
            dev = state["devices"].get(name)
            if dev is None or dev["type"] == "loopback":
                return _error("Interface not found", name)
            con = state["connections"].get(dev["connection"])
            try:
                addresses, gateway, dns = [], "", []
                if not data.get("is_dhcp"):
                    if not data.get("ipv4"):
                        return _error("IP address is required for a static interface", name)
                    addresses = [str(ipaddress.IPv4Interface("%s/%s" % (data["ipv4"], data.get("netmask_prefix") or 32)))]
                    gateway = data.get("gateway") or ""
                    dns = list(data.get("dns") or [])
                    _check_addresses(([gateway] if gateway else []) + dns)
            except ValueError as e:
                return _error("Invalid address", str(e))
            if data.get("mtu"):
                dev["mtu"] = int(data["mtu"])
            if con is not None:
                con.update({"method": "auto" if data.get("is_dhcp") else "manual", "addresses": addresses,
                            "gateway": gateway, "dns": dns,
                            "autoconnect": "yes" if data.get("AutoConnect", True) else "no"})
            if not data.get("is_dhcp"):
                dev["ip4"] = {"addresses": addresses, "gateway": gateway, "dns": dns}
            dev["state"] = 100 if data.get("IsEnabled", True) else 30
            st.save()
            return _output("Completed", [_adapter_record(name, dev, con)])

    return _error("Usage: iface_params get | iface_params set -c <base64 json>")


# ---------------------------------------------------------------- hostname

def hostname(args):
    with State() as st:
        state = st.data
        if not args:
            print(state["hostname"])
            return 0
        if len(args) == 1 and not args[0].startswith("-"):
            state["hostname"] = args[0]
            st.save()
            return 0
    return _fail("hostname: option not supported by this stand-in", 1)


# ---------------------------------------------------------------- arping

def arping(args):
    """arping [-D] -c N [-w S] [-i S] [-I IFACE] IP: each other host of the segment holding IP (the
    state's "neighbours": {ip: [mac, ...]}) answers every probe; this host's own addresses never do."""
    import getopt
    opts, rest = getopt.getopt(args, "Dc:w:i:I:")
    o = dict(opts)
    if len(rest) != 1:
        return _fail("Usage: arping [-D] -c count [-w deadline] [-I interface] destination", 2)
    ip, count = rest[0], int(o.get("-c", "1"))
    with State() as st:
        state = st.data
        iface = o.get("-I") or next((n for n, d in sorted(state["devices"].items())
                                     if d["type"] != "loopback" and d["state"] == 100), "lo")
        if iface not in state["devices"]:
            return _fail("arping: Device %s not available." % iface, 2)
        macs = state.get("neighbours", {}).get(ip, [])
    print("ARPING %s from %s %s" % (ip, "0.0.0.0" if "-D" in o else "", iface))
    for _ in range(count):
        for mac in macs:
            print("Unicast reply from %s [%s]  0.700ms" % (ip, mac.upper()))
    print("Sent %d probes (%d broadcast(s))" % (count, count))
    print("Received %d response(s)" % (count * len(macs)))
    return (1 if macs else 0) if "-D" in o else (0 if macs else 1)


# ---------------------------------------------------------------- adapter roles

ROLE_KEYS = {"mgmt": "management", "iscsi": "iscsi", "replica": "replica"}


def _roles(state):
    roles = state.get("roles")
    if roles is None:
        mgmt = next(({"interface": n, "ip": str(ipaddress.IPv4Interface(d["ip4"]["addresses"][0]).ip)}
                     for n, d in sorted(state["devices"].items())
                     if d["type"] != "loopback" and d["state"] == 100 and d["ip4"]["addresses"]), None)
        roles = state["roles"] = {"management": mgmt, "iscsi": [], "replica": []}
    return roles


def _role_output(status, result):
    print(json.dumps({"type": "adapter_roles.1.0", "status": status, "result": result}))
    return 0 if status == "Completed" else 1


def get_role(role, args):
    """get_mgmt_ip / get_iscsi_ip / get_replica_ip: the adapters holding the role."""
    with State() as st:
        roles = _roles(st.data)
        st.save()
        value = roles[ROLE_KEYS[role]]
        items = [value] if isinstance(value, dict) else (value or [])
        return _role_output("Completed", items or ["VALUE_NOT_SET"])


def set_role(role, args):
    """set_mgmt_ip IP IFACE; set_iscsi_ip / set_replica_ip --add|--remove IP IFACE ("null" = no IP)."""
    key = ROLE_KEYS[role]
    if key == "management":
        action, rest = "--add", args
    else:
        action, rest = (args[0], args[1:]) if args else ("", [])
    if action not in ("--add", "--remove") or len(rest) != 2:
        return _role_output("Failed", [{"type": "Error", "message": "Bad arguments", "customData": " ".join(args)}])
    ip, iface = rest
    with State() as st:
        state = st.data
        if iface not in state["devices"] or state["devices"][iface]["type"] == "loopback":
            return _role_output("Failed", [{"type": "Error", "message": "Interface not found", "customData": iface}])
        if ip != "null":
            try:
                ipaddress.IPv4Address(ip)
            except ValueError as e:
                return _role_output("Failed", [{"type": "Error", "message": "Invalid IP address", "customData": str(e)}])
        roles = _roles(state)
        entry = {"interface": iface, "ip": "" if ip == "null" else ip}
        if key == "management":
            roles[key] = entry
        else:
            roles[key] = [r for r in roles[key] if r["interface"] != iface]
            if action == "--add":
                roles[key].append(entry)
        st.save()
        return _role_output("Completed", [entry])
