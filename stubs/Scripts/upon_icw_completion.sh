#!/bin/bash
# Stand-in for the appliance's upon_icw_completion.sh (run by the VSA plugin's setup wizard when it ends):
# stops and disables the host's time synchronisation through systemctl (on a development machine, the
# stubs/systemctl stand-in).
systemctl stop -- systemd-timesyncd.service && systemctl disable -- systemd-timesyncd.service
