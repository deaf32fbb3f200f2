#!/bin/bash
# Stand-in for the SPDK target script clear_service.sh that Spdk.Client (010) runs as
# "bash <ScriptsPath>/clear_service.sh <service path> ..."; the target's state is kept by spdk_target.py.
exec python3 "$(dirname "$0")/spdk_target.py" stop "$1"
