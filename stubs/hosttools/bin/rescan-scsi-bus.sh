#!/usr/bin/env python3
# Stand-in for 'rescan-scsi-bus.sh' (see ../hoststub.py): works on the state folder, not on the machine.
import os
import sys

sys.argv.insert(1, "rescan-scsi-bus.sh")
exec(open(os.path.join(os.path.dirname(os.path.realpath(__file__)), "..", "hoststub.py")).read())
