#!/bin/bash
# Starts the camera unit stand-in (stubs/CameraUnit) on a pty linked as /dev/ttyACM0, holding the pictures given,
# and builds the pty shim (stubs/ptyshim.so, for LD_PRELOAD) if needed. With no pictures it only builds the shim.
# Usage: CAMERA_UNIT_MEMORY=<memory file> stubs/camera-unit.sh [<live picture.raw> [<stored picture.raw> ...]]
here=$(cd "$(dirname "$0")" && pwd)
if [ ! "$here/ptyshim.so" -nt "$here/ptyshim.c" ]; then
    gcc -shared -fPIC -o "$here/ptyshim.so" "$here/ptyshim.c" -ldl || exit 1
fi
[ $# -gt 0 ] || exit 0
exec socat pty,link=/dev/ttyACM0,raw,echo=0 EXEC:"mono $here/CameraUnit/bin/Debug/net48/CameraUnit.exe $*"
