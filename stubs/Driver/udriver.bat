#!/bin/sh
# Stand-in for the display driver package's udriver.bat, which uninstalls the display driver.
# That package can't be had: this script only removes driver_state.txt, which the install
# stand-in left in the folder it runs in, and prints what it did.
rm -f driver_state.txt
echo "udriver: display driver uninstalled"
