#!/bin/bash
# Stand-in for the SPDK target script get_initial_config.sh that Spdk.Client (010) runs as
# "bash <ScriptsPath>/get_initial_config.sh <service path> ..."; the target's state is kept by spdk_target.py.
exec python3 "$(dirname "$0")/spdk_target.py" config "$1"
