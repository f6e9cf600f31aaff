#!/bin/sh
# Stand-in for the display driver package's alririo_uninstall_install.bat, which removes the
# display driver and installs it again. That package can't be had: this script only records the
# install in driver_state.txt, in the folder it runs in, and prints what it did.
echo "display driver installed" > driver_state.txt
echo "alririo_uninstall_install: display driver installed"
