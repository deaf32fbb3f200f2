#!/bin/bash
# Stand-in for the SPDK target script initialize_transport.sh that Spdk.Client (010) runs as
# "bash <ScriptsPath>/initialize_transport.sh <service path> ..."; the target's state is kept by spdk_target.py.
exec python3 "$(dirname "$0")/spdk_target.py" transport "$1" "$2"
