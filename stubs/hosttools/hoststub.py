# Stand-in for the host storage tools that 031's host component (LanroLia.Storage.Management.HostComponent)
# runs: lsblk, nvme, lsscsi, wipefs, partprobe, rescan-scsi-bus.sh, mdadm, zpool, zfs, pvcreate/pvremove/pvs/pvresize,
# vgcreate/vgremove/vgs, lvcreate/lvremove/lvresize/lvchange/lvs, mkfs.xfs, xfs_growfs, mount, umount, and ufw (rules
# kept in the state, for the hardened repository) and chown (the user and group are looked up in the accounts stand-in's
# $LANROLIA_ACCOUNTS_STATE/users.json, the owner is kept in the state; a mount point's is that of the file system
# mounted there) with stat, which reports those owners (anything else it asks of the machine's stat). As on a real
# host, a ZFS volume's /dev/zvol/<pool>/<volume> is a link to its block device /dev/zdN and an LVM volume's
# /dev/<vg>/<lv> one to /dev/mapper/<vg>-<lv>: lsblk and mount name the volumes so. The scripts in
# bin/ are put on PATH by the start command; disks, MD arrays, ZFS pools and volumes, LVM objects, file systems
# and mounts are kept in a JSON file in the folder named by LANROLIA_HOSTTOOLS_STATE (default:
# /tmp/lanrolia-hosttools). On first use the folder gets a system disk sda (mounted on /) and the data disks
# listed in LANROLIA_HOSTTOOLS_DISKS ("name:sizeGiB,...", default sdb..sde of 10 GiB). Nothing on the machine
# is changed; no device is touched.
import fcntl
import json
import os
import re
import subprocess
import sys
import uuid

STATE_DIR = os.environ.get("LANROLIA_HOSTTOOLS_STATE") or "/tmp/lanrolia-hosttools"
STATE_FILE = os.path.join(STATE_DIR, "host.json")
GIB = 1024 ** 3


def fail(msg, code=1):
    sys.stderr.write(msg + "\n")
    sys.exit(code)


def initial_state():
    spec = os.environ.get("LANROLIA_HOSTTOOLS_DISKS") or "sdb:10,sdc:10,sdd:10,sde:10"
    disks = {"sda": {"size": 32 * GIB, "serial": "SYS0001", "model": "STAND-IN SYSTEM"}}
    for i, item in enumerate(p for p in spec.split(",") if p):
        name, size = item.split(":")
        disks[name] = {"size": int(float(size) * GIB), "serial": "SN%04d" % (i + 2), "model": "STAND-IN DISK"}
    return {"disks": disks, "md": {}, "zpools": {}, "zvols": {}, "pvs": {}, "vgs": {}, "lvs": {},
            "fs": {"/dev/sda": "ext4"}, "mounts": {"/dev/sda": "/"}, "labels": {}}


def load():
    os.makedirs(STATE_DIR, exist_ok=True)
    global LOCK
    LOCK = open(os.path.join(STATE_DIR, ".lock"), "w")
    fcntl.flock(LOCK, fcntl.LOCK_EX)
    if not os.path.exists(STATE_FILE):
        return initial_state()
    with open(STATE_FILE) as f:
        return json.load(f)


def save(s):
    with open(STATE_FILE + ".tmp", "w") as f:
        json.dump(s, f, indent=1)
    os.replace(STATE_FILE + ".tmp", STATE_FILE)


def dev(name):
    return name if name.startswith("/dev/") else "/dev/" + name


def holder(s, path):
    """What uses a block device: an MD array, a ZFS pool or an LVM volume group, or None."""
    for md, a in s["md"].items():
        if path in a["devices"] or path in a["spares"] or path in a.get("failed", []):
            return "md:" + md
    for p, z in s["zpools"].items():
        if path in z["devices"] or path in z["spares"]:
            return "zfs:" + p
    if path in s["pvs"]:
        return "lvm:" + (s["pvs"][path] or "")
    return None


def check_free(s, path):
    if dev(path)[5:] not in s["disks"] and dev(path) not in [dev(m) for m in s["md"]]:
        fail("%s: No such file or directory" % path)
    if holder(s, dev(path)) or dev(path) in s["mounts"]:
        fail("%s: Device or resource busy" % path, 1)


def dm_path(vglv):
    """The device-mapper path of the LVM volume "vg/lv": /dev/mapper/vg-lv, the hyphens of either name doubled."""
    return "/dev/mapper/" + "-".join(p.replace("-", "--") for p in vglv.split("/"))


def canon(s, path):
    """The block device a path names, as the kernel (and so lsblk and mount) names it, following the volumes' links."""
    if path.startswith("/dev/zvol/") and path[10:] in s["zvols"]:
        return "/dev/" + s["zvols"][path[10:]]["dev"]
    if path[5:] in s["lvs"]:
        return dm_path(path[5:])
    return path


def size_of(s, path):
    path = canon(s, path)
    name = path[5:]
    if name in s["disks"]:
        return s["disks"][name]["size"]
    if name in s["md"]:
        a = s["md"][name]
        n, one = len(a["devices"]), min(size_of(s, d) for d in a["devices"])
        return {"0": n * one, "1": one, "5": (n - 1) * one, "6": (n - 2) * one, "10": n * one // 2}[a["level"]]
    for v in s["zvols"].values():
        if "/dev/" + v["dev"] == path:
            return v["size"]
    for k, v in s["lvs"].items():
        if dm_path(k) == path:
            return v["size"]
    fail("%s: No such device" % path)


def parse_size(text):
    text = text.strip().upper().rstrip("B")
    mult = {"K": 1024, "M": 1024 ** 2, "G": GIB, "T": 1024 ** 4}
    return int(float(text[:-1]) * mult[text[-1]]) if text and text[-1] in mult else int(float(text))


def vg_free(s, vg):
    total = sum(size_of(s, p) for p in s["vgs"][vg]["pvs"])
    return total - sum(l["size"] for k, l in s["lvs"].items() if k.startswith(vg + "/"))


# ---- lsblk / nvme / lsscsi ------------------------------------------------------------------------------------
def blk(s, path, kind, name):
    fs = s["fs"].get(path)
    if fs is None and holder(s, path):
        fs = {"md": "linux_raid_member", "zfs": "zfs_member", "lvm": "LVM2_member"}[holder(s, path).split(":")[0]]
    d = {"name": name, "kname": name, "maj:min": "8:0", "fstype": fs, "path": path, "mountpoint": s["mounts"].get(path),
         "label": s["labels"].get(path), "uuid": None, "ro": False, "rm": False, "model": None, "serial": None,
         "size": size_of(s, path), "fssize": None, "fsavail": None, "state": None, "owner": "root", "group": "disk",
         "mode": "brw-rw----", "hctl": None, "type": kind}
    kids = []
    for md, a in s["md"].items():
        if path in a["devices"] or path in a["spares"]:
            kids.append(blk(s, dev(md), "raid" + a["level"], md))
    for vglv in s["lvs"]:
        vg = vglv.split("/")[0]
        if path in s["vgs"].get(vg, {}).get("pvs", []):
            kids.append(blk(s, dm_path(vglv), "lvm", dm_path(vglv)[12:]))
    if kids:
        d["children"] = kids
    return d


def lsblk(args):
    """The disks (with what stands on them) and the ZFS volumes, or only the devices given (links followed)."""
    s = load()
    devs = []
    for name, d in sorted(s["disks"].items()):
        b = blk(s, "/dev/" + name, "disk", name)
        b.update(model=d["model"], serial=d["serial"], state="running")
        devs.append(b)
    for v in sorted(s["zvols"].values(), key=lambda v: int(v["dev"][2:])):
        devs.append(blk(s, "/dev/" + v["dev"], "disk", v["dev"]))
    given = [a for i, a in enumerate(args) if not a.startswith("-") and (i == 0 or args[i - 1] != "-o")]
    if given:
        every = lambda ds: [x for d in ds for x in [d] + every(d.get("children", []))]
        devs = [next((d for d in every(devs) if d["path"] == canon(s, p)), None) or fail("lsblk: %s: not a block device" % p, 32)
                for p in given]
        if "-d" in args:
            devs = [{k: v for k, v in d.items() if k != "children"} for d in devs]
    if "-J" in args:
        print(json.dumps({"blockdevices": devs}, indent=1))
        return
    cols = args[args.index("-o") + 1].lower().split(",") if "-o" in args else ["name", "size", "type", "mountpoint"]
    if "-n" not in args:
        print(" ".join(c.upper() for c in cols))
    for d in devs:
        print(" ".join("" if d.get(c) is None else str(d[c]) for c in cols))


def nvme(args):
    if args[:1] == ["list"]:
        print(json.dumps({"Devices": []}))
    elif args[:1] == ["list-subsys"]:
        print("")
    else:
        fail("nvme: unknown command")


def lsscsi(args):
    s = load()
    for i, (name, d) in enumerate(sorted(s["disks"].items())):
        print("[%d:0:0:0]    disk    %-8s %-16s 1.0   /dev/%s" % (i, "STANDIN", d["model"][:16], name))


def wipefs(args):
    s = load()
    for p in [a for a in args if not a.startswith("-")]:
        if holder(s, dev(p)) or dev(p) in s["mounts"]:
            fail("wipefs: error: %s: probing initialization failed: Device or resource busy" % p)
        s["fs"].pop(dev(p), None)
        s["labels"].pop(dev(p), None)
    save(s)


def noop(args):
    load()


# ---- mdadm ------------------------------------------------------------------------------------------------------
def mdadm(args):
    s = load()
    opt = {}
    rest = []
    for a in args:
        if a.startswith("--") and "=" in a:
            k, v = a[2:].split("=", 1)
            opt[k] = v
        else:
            rest.append(a)
    if "--create" in rest or "-C" in rest:
        rest = [a for a in rest if not a.startswith("-")]
        name, devices = rest[0][5:], [dev(d) for d in rest[1:]]
        if name in s["md"]:
            fail("mdadm: %s already exists" % rest[0])
        level = opt.get("level", "0").replace("raid", "")
        for d in devices:
            check_free(s, d)
        if int(opt.get("raid-devices", len(devices))) != len(devices):
            fail("mdadm: You have listed more devices than are in the array")
        s["md"][name] = {"level": level, "devices": devices, "spares": [], "uuid": str(uuid.uuid4())}
        save(s)
        print("mdadm: array %s started." % dev(name))
    elif "--detail" in rest or "-D" in rest:
        if "--scan" in rest:
            for md, a in sorted(s["md"].items()):
                print("ARRAY /dev/%s metadata=1.2 name=standin:%s UUID=%s" % (md, md[2:], a["uuid"]))
            return
        name = dev([a for a in rest if not a.startswith("-")][0])[5:]
        a = s["md"].get(name) or fail("mdadm: cannot open /dev/%s: No such file or directory" % name)
        print("/dev/%s:\n        Raid Level : raid%s\n        Array Size : %d\n      Raid Devices : %d\n     Total Devices : %d\n             State : clean\n              UUID : %s\n\n    Number   Major   Minor   RaidDevice State"
              % (name, a["level"], size_of(s, dev(name)) // 1024, len(a["devices"]), len(a["devices"]) + len(a["spares"]), a["uuid"]))
        for i, d in enumerate(a["devices"]):
            print("       %d       8       %d        %d      active sync   %s" % (i, i * 16, i, d))
        for d in a["spares"]:
            print("       -       8       0        -      spare   %s" % d)
    elif "--stop" in rest or "-S" in rest:
        name = dev([a for a in rest if not a.startswith("-")][0])[5:]
        if name not in s["md"]:
            fail("mdadm: error opening /dev/%s: No such file or directory" % name)
        if holder(s, dev(name)) or dev(name) in s["mounts"]:
            fail("mdadm: Cannot get exclusive access to /dev/%s:Perhaps a running process, mounted filesystem or active volume group?" % name)
        del s["md"][name]
        save(s)
        print("mdadm: stopped /dev/%s" % name)
    elif "--zero-superblock" in rest:
        for d in [a for a in rest if not a.startswith("-")]:
            if holder(s, dev(d)):
                fail("mdadm: Couldn't open %s for write - not zeroing" % d)
    elif "--manage" in rest or "--add" in rest or "--remove" in rest or "--fail" in rest:
        plain = [a for a in rest if not a.startswith("-")]
        a = s["md"].get(dev(plain[0])[5:]) or fail("mdadm: %s does not appear to be an md device" % plain[0])
        for d in map(dev, plain[1:]):
            if "--add" in rest:
                check_free(s, d)
                a["spares"].append(d)
            elif "--fail" in rest:
                if d not in a["devices"]:
                    fail("mdadm: set device faulty failed for %s:  No such device" % d)
                i = a["devices"].index(d)
                a.setdefault("failed", []).append(d)
                if a["spares"]:
                    a["devices"][i] = a["spares"].pop(0)
                else:
                    a["devices"].pop(i)
            elif "--remove" in rest:
                if d in a["spares"]:
                    a["spares"].remove(d)
                elif d in a.get("failed", []):
                    a["failed"].remove(d)
                else:
                    fail("mdadm: hot remove failed for %s: Device or resource busy" % d)
        save(s)
    elif "--grow" in rest or "-G" in rest:
        plain = [a for a in rest if not a.startswith("-")]
        a = s["md"].get(dev(plain[0])[5:]) or fail("mdadm: %s is not an md array" % plain[0])
        n = int(opt.get("raid-devices", len(a["devices"])))
        while len(a["devices"]) < n and a["spares"]:
            a["devices"].append(a["spares"].pop(0))
        if len(a["devices"]) < n:
            fail("mdadm: Need %d spares to avoid degraded array" % (n - len(a["devices"])))
        save(s)
    else:
        fail("mdadm: unsupported mode")


# ---- zpool / zfs --------------------------------------------------------------------------------------------------
VDEV = {"mirror", "raidz", "raidz1", "raidz2", "raidz3", "spare", "log", "cache"}


def zpool(args):
    s = load()
    cmd, rest = args[0], [a for i, a in enumerate(args[1:], 1) if not a.startswith("-") and args[i - 1] != "-o"]
    opts = [a for a in args[1:] if a.startswith("-")]
    if cmd == "create":
        rest = [r for i, r in enumerate(rest) if not (i > 0 and args[args.index(r) - 1] in ("-o", "-O", "-m"))]
        name, layout, devices, spares, kind = rest[0], "stripe", [], [], None
        for r in rest[1:]:
            if r in VDEV:
                kind = r
                if r != "spare":
                    layout = r
            elif kind == "spare":
                spares.append(dev(r))
            else:
                devices.append(dev(r))
        if name in s["zpools"]:
            fail("cannot create '%s': pool already exists" % name)
        for d in devices + spares:
            if holder(s, d) or d in s["mounts"]:
                fail("invalid vdev specification\nuse '-f' to override the following errors:\n%s is part of active pool" % d)
            if d[5:] not in s["disks"]:
                fail("cannot open '%s': no such device in /dev" % d)
        s["zpools"][name] = {"layout": layout, "devices": devices, "spares": spares, "guid": uuid.uuid4().int >> 64}
        save(s)
    elif cmd == "list":
        for name, z in sorted(s["zpools"].items()):
            if rest and name not in rest:
                continue
            size = zpool_size(s, z)
            used = sum(v["size"] for k, v in s["zvols"].items() if k.startswith(name + "/"))
            print("\t".join([name, str(size), str(used), str(size - used), "ONLINE"]))
        if rest and rest[0] not in s["zpools"]:
            fail("cannot open '%s': no such pool" % rest[0])
    elif cmd == "status":
        for name, z in sorted(s["zpools"].items()):
            print("  pool: %s\n state: ONLINE\nconfig:\n\n\tNAME        STATE     READ WRITE CKSUM\n\t%s  ONLINE       0     0     0" % (name, name))
            indent = "  "
            if z["layout"] != "stripe":
                print("\t  %s-0  ONLINE       0     0     0" % z["layout"])
                indent = "    "
            for d in z["devices"]:
                print("\t%s%s  ONLINE       0     0     0" % (indent, d[5:]))
            if z["spares"]:
                print("\tspares")
                for d in z["spares"]:
                    print("\t  %s    AVAIL" % d[5:])
            print("\nerrors: No known data errors\n")
    elif cmd == "destroy":
        name = rest[0]
        if name not in s["zpools"]:
            fail("cannot open '%s': no such pool" % name)
        if any(k.startswith(name + "/") and "/dev/" + v["dev"] in s["mounts"] for k, v in s["zvols"].items()):
            fail("cannot unmount '%s': pool or dataset is busy" % name)
        del s["zpools"][name]
        for k in [k for k in s["zvols"] if k.startswith(name + "/")]:
            del s["zvols"][k]
        save(s)
    elif cmd in ("add", "replace", "detach", "remove"):
        name = rest[0]
        z = s["zpools"].get(name) or fail("cannot open '%s': no such pool" % name)
        ds = [dev(r) for r in rest[1:] if r not in VDEV]
        if cmd == "add":
            for d in ds:
                if holder(s, d):
                    fail("%s is part of active pool" % d)
            (z["spares"] if "spare" in rest else z["devices"]).extend(ds)
        elif cmd == "replace":
            if ds[0] not in z["devices"]:
                fail("cannot replace %s: no such device in pool" % ds[0])
            if holder(s, ds[1]):
                fail("%s is part of active pool" % ds[1])
            z["devices"][z["devices"].index(ds[0])] = ds[1]
        else:
            lst = z["spares"] if ds[0] in z["spares"] else z["devices"]
            if ds[0] not in lst:
                fail("cannot %s %s: no such device in pool" % (cmd, ds[0]))
            lst.remove(ds[0])
        save(s)
    else:
        fail("zpool: unsupported command '%s'" % cmd)


def zpool_size(s, z):
    n, one = len(z["devices"]), min(size_of(s, d) for d in z["devices"])
    return {"stripe": n * one, "mirror": one, "raidz": (n - 1) * one, "raidz1": (n - 1) * one,
            "raidz2": (n - 2) * one, "raidz3": (n - 3) * one}[z["layout"]]


def zfs(args):
    s = load()
    cmd = args[0]
    plain = [a for i, a in enumerate(args[1:], 1) if not a.startswith("-") and args[i - 1] not in ("-V", "-o", "-t")]
    if cmd == "create":
        if "-V" not in args:
            fail("zfs: only volumes (-V) are kept by this stand-in")
        name = plain[0]
        pool = name.split("/")[0]
        z = s["zpools"].get(pool) or fail("cannot create '%s': no such pool '%s'" % (name, pool))
        if name in s["zvols"]:
            fail("cannot create '%s': dataset already exists" % name)
        size = parse_size(args[args.index("-V") + 1])
        used = sum(v["size"] for k, v in s["zvols"].items() if k.startswith(pool + "/"))
        if size > zpool_size(s, z) - used:
            fail("cannot create '%s': out of space" % name)
        # each volume's block device takes 16 minors (for its partitions): zd0, zd16, ...
        minor = next(m for m in range(0, 16 * (len(s["zvols"]) + 1), 16) if "zd%d" % m not in [v["dev"] for v in s["zvols"].values()])
        s["zvols"][name] = {"size": size, "dev": "zd%d" % minor}
        save(s)
    elif cmd == "list":
        cols = args[args.index("-o") + 1].split(",") if "-o" in args else ["name", "used", "avail", "refer", "mountpoint"]
        for name, v in sorted(s["zvols"].items()):
            pool = name.split("/")[0]
            avail = zpool_size(s, s["zpools"][pool]) - sum(x["size"] for k, x in s["zvols"].items() if k.startswith(pool + "/"))
            row = {"name": name, "volsize": v["size"], "used": v["size"], "avail": avail, "refer": 0, "mountpoint": "-"}
            print("\t".join(str(row[c]) for c in cols))
    elif cmd == "destroy":
        name = plain[0]
        if name not in s["zvols"]:
            fail("cannot open '%s': dataset does not exist" % name)
        device = "/dev/" + s["zvols"][name]["dev"]
        if device in s["mounts"]:
            fail("cannot destroy '%s': dataset is busy" % name)
        del s["zvols"][name]
        s["fs"].pop(device, None)
        s.setdefault("owners", {}).pop(device, None)
        save(s)
    elif cmd == "set":
        prop, value = plain[0].split("=", 1)
        if prop != "volsize" or plain[1] not in s["zvols"]:
            fail("cannot set property for '%s'" % plain[1])
        s["zvols"][plain[1]]["size"] = parse_size(value)
        save(s)
    else:
        fail("zfs: unsupported command '%s'" % cmd)


# ---- LVM ------------------------------------------------------------------------------------------------------------
def lvm(tool, args):
    s = load()
    plain = [a for i, a in enumerate(args) if not a.startswith("-") and (i == 0 or args[i - 1] not in ("-n", "-L", "-l", "--units", "-o", "--reportformat"))]
    val = lambda o: args[args.index(o) + 1] if o in args else None
    if tool == "pvcreate":
        for d in map(dev, plain):
            check_free(s, d)
            s["pvs"][d] = None
    elif tool == "pvremove":
        for d in map(dev, plain):
            if s["pvs"].get(d):
                fail("PV %s is used by VG %s so please use vgreduce first." % (d, s["pvs"][d]))
            s["pvs"].pop(d, None)
    elif tool == "vgcreate":
        vg, pvs = plain[0], [dev(p) for p in plain[1:]]
        if vg in s["vgs"]:
            fail("A volume group called %s already exists." % vg)
        for p in pvs:
            if p not in s["pvs"]:
                check_free(s, p)
            elif s["pvs"][p]:
                fail("Physical volume '%s' is already in volume group '%s'" % (p, s["pvs"][p]))
            s["pvs"][p] = vg
        s["vgs"][vg] = {"pvs": pvs}
    elif tool == "vgremove":
        vg = plain[0]
        if vg not in s["vgs"]:
            fail('Volume group "%s" not found' % vg)
        if any(k.startswith(vg + "/") for k in s["lvs"]):
            fail('Volume group "%s" still contains logical volumes' % vg)
        for p in s["vgs"].pop(vg)["pvs"]:
            s["pvs"][p] = None
    elif tool == "lvcreate":
        vg, name, size = plain[0], val("-n"), parse_size(val("-L"))
        if vg not in s["vgs"]:
            fail('Volume group "%s" not found' % vg)
        if vg + "/" + name in s["lvs"]:
            fail('Logical Volume "%s" already exists in volume group "%s"' % (name, vg))
        if size > vg_free(s, vg):
            fail('Volume group "%s" has insufficient free space' % vg)
        s["lvs"][vg + "/" + name] = {"size": size}
        print('  Logical volume "%s" created.' % name)
    elif tool == "lvremove":
        for lv in plain:
            lv = lv[5:] if lv.startswith("/dev/") else lv
            if lv not in s["lvs"]:
                fail('Failed to find logical volume "%s"' % lv)
            if dm_path(lv) in s["mounts"]:
                fail("Logical volume %s contains a filesystem in use." % lv)
            del s["lvs"][lv]
            s["fs"].pop(dm_path(lv), None)
            s.setdefault("owners", {}).pop(dm_path(lv), None)
    elif tool == "lvresize" or tool == "lvextend":
        lv = plain[0][5:] if plain[0].startswith("/dev/") else plain[0]
        if lv not in s["lvs"]:
            fail('Failed to find logical volume "%s"' % lv)
        size = parse_size(val("-L"))
        if size - s["lvs"][lv]["size"] > vg_free(s, lv.split("/")[0]):
            fail("Insufficient free space")
        s["lvs"][lv]["size"] = size
    elif tool == "vgs":
        for vg in plain or sorted(s["vgs"]):
            if vg not in s["vgs"]:
                fail('Volume group "%s" not found' % vg, 5)
            print("  %s %d" % (vg, len(s["vgs"][vg]["pvs"])))
        return
    elif tool == "lvchange" or tool == "pvresize":
        pass
    elif tool == "lvs" and "--noheadings" in args:
        for k in sorted(s["lvs"]):
            if not plain or k.split("/")[0] in plain:
                print("  " + k.split("/")[1])
        return
    elif tool == "lvs":
        rows = [{"lv_name": k.split("/")[1], "vg_name": k.split("/")[0], "lv_size": "%dB" % v["size"], "lv_path": "/dev/" + k,
                 "lv_dm_path": dm_path(k)}
                for k, v in sorted(s["lvs"].items())]
        print(json.dumps({"report": [{"lv": rows}]}))
        return
    elif tool == "pvs":
        rows = [{"pv_name": p, "vg_name": vg or "", "pv_size": "%dB" % size_of(s, p)} for p, vg in sorted(s["pvs"].items())]
        print(json.dumps({"report": [{"pv": rows}]}))
        return
    save(s)


# ---- file systems and mounts ------------------------------------------------------------------------------------------
def mkfs(fstype, args):
    s = load()
    d = [a for a in args if not a.startswith("-")][-1]
    size_of(s, d)
    d = canon(s, d)
    if holder(s, d) or d in s["mounts"]:
        fail("mkfs.%s: cannot open %s: Device or resource busy" % (fstype, d))
    s["fs"][d] = fstype
    s.setdefault("owners", {}).pop(d, None)
    save(s)


def mount(args):
    s = load()
    plain = [a for a in args if not a.startswith("-")]
    if not plain:
        for d, m in s["mounts"].items():
            print("%s on %s type %s (rw)" % (d, m, s["fs"].get(d)))
        return
    d, target = canon(s, plain[0]), plain[1]
    if d not in s["fs"]:
        fail("mount: %s: wrong fs type, bad option, bad superblock on %s." % (target, d), 32)
    if target in s["mounts"].values():
        fail("mount: %s: %s already mounted or mount point busy." % (target, d), 32)
    os.makedirs(os.path.join(STATE_DIR, "mnt", target.lstrip("/")), exist_ok=True)
    s["mounts"][d] = target
    save(s)


def umount(args):
    s = load()
    for t in [a for a in args if not a.startswith("-")]:
        found = [d for d, m in s["mounts"].items() if m == t or d == canon(s, t)]
        if not found:
            fail("umount: %s: not mounted." % t, 32)
        for d in found:
            del s["mounts"][d]
    save(s)


def ufw(args):
    s = load()
    rules = s.setdefault("ufw", [])
    if args[:1] == ["allow"] and len(args) == 2:
        port, _, proto = args[1].partition("/")
        if not all(p.isdigit() and 0 < int(p) < 65536 for p in port.split(":")):
            fail("ERROR: Bad port")
        if args[1] not in rules:
            rules.append(args[1])
        print("Rule added")
    elif args[:1] == ["status"]:
        print("Status: active\n")
        for r in rules:
            print("%-27s ALLOW       Anywhere" % r)
    else:
        fail("ERROR: Invalid syntax")
    save(s)


def chown(args):
    plain = [a for a in args if not a.startswith("-")]
    if len(plain) < 2:
        fail("chown: missing operand")
    user, sep, group = plain[0].partition(":")
    try:
        with open(os.path.join(os.environ.get("LANROLIA_ACCOUNTS_STATE") or "/tmp/lanrolia-accounts", "users.json")) as f:
            users = json.load(f)
    except FileNotFoundError:
        users = {"root": {"uid": 0, "gid": 0}}
    if user not in users:
        fail("chown: invalid user: '%s'" % plain[0])
    # "user:" means the user's login group; the stand-in's groups are named by the gid only.
    group = group or (str(users[user].get("gid", "")) if sep else None)
    s = load()
    for path in plain[1:]:
        if not os.path.exists(path):
            fail("chown: cannot access '%s': No such file or directory" % path)
        s.setdefault("owners", {})[mounted_device(s, path) or path] = {"user": user, "group": group, "recursive": "-R" in args}
    save(s)


def mounted_device(s, path):
    """The device mounted on a path, or None."""
    return next((d for d, m in s["mounts"].items() if os.path.normpath(m) == os.path.normpath(path)), None)


def stat(args):
    """The owners chown recorded (%U, %G with %n); anything else is asked of the machine's stat."""
    s = load()
    fmt = args[args.index("-c") + 1] if "-c" in args else None
    paths = [a for i, a in enumerate(args) if not a.startswith("-") and (i == 0 or args[i - 1] != "-c")]
    code = 0
    for p in paths:
        o = s.get("owners", {}).get(mounted_device(s, p) or p)
        if o and fmt and os.path.exists(p) and not re.search(r"%[^nUG]", fmt):
            print(fmt.replace("%n", p).replace("%U", o["user"]).replace("%G", o["group"] or o["user"]))
        else:
            own = os.path.dirname(os.path.realpath(sys.argv[0]))
            tool = next(os.path.join(d, "stat") for d in os.environ["PATH"].split(":") + ["/usr/bin"]
                        if os.path.realpath(d) != own and os.access(os.path.join(d, "stat"), os.X_OK))
            code |= subprocess.call([tool] + [a for a in args if a not in paths] + [p])
    sys.exit(code)


TOOLS = {"ufw": ufw, "chown": chown, "stat": stat, "lsblk": lsblk, "nvme": nvme, "lsscsi": lsscsi, "wipefs": wipefs, "partprobe": noop, "rescan-scsi-bus.sh": noop, "mdadm": mdadm,
         "zpool": zpool, "zfs": zfs, "mount": mount, "umount": umount, "xfs_growfs": noop,
         "mkfs.xfs": lambda a: mkfs("xfs", a), "mkfs.ext4": lambda a: mkfs("ext4", a)}

if __name__ == "__main__":
    tool = sys.argv[1]
    if tool in TOOLS:
        TOOLS[tool](sys.argv[2:])
    else:
        lvm(tool, sys.argv[2:])
