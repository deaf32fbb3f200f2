#!/usr/bin/env python3
# Stand-in for the file-services script 'check_reserve.py' (see fileservices.py): works on the JSON state file.
import os
import sys

sys.path.insert(0, os.path.dirname(os.path.realpath(__file__)))
import fileservices

sys.exit(fileservices.main("check_reserve"))
