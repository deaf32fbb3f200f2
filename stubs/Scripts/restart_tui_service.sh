#!/bin/bash
# Stand-in for the appliance's restart_tui_service.sh (run by the VSA plugin's setup wizard when it ends):
# restarts the text console service through systemctl (on a development machine, the stubs/systemctl stand-in).
systemctl restart -- getty@tty2.service
