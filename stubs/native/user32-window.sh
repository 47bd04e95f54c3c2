#!/bin/sh
# Stand-in helper for announcing a "window" to the user32 stand-in (libuser32.so, see user32.c):
# FindWindow/GetWindowText there see a window of class CLASS and title TITLE while the process
# that owns it lives. The window file is D/windows/<pid> holding "CLASS\nTITLE\n", where
#   D = $USER32_DIR, else $XDG_RUNTIME_DIR/user32, else ${TMPDIR:-/tmp}/user32-<uid>.
# Usage:
#   user32-window.sh CLASS TITLE COMMAND [ARG...]  announce, then exec COMMAND under the same pid
#   user32-window.sh -p PID CLASS TITLE             announce a window for a running process
#   user32-window.sh -r PID                         remove it (a dead process's file is ignored anyway)
#   user32-window.sh -d                             print the window directory
if [ -n "$USER32_DIR" ]; then d=$USER32_DIR
elif [ -n "$XDG_RUNTIME_DIR" ]; then d=$XDG_RUNTIME_DIR/user32
else d=${TMPDIR:-/tmp}/user32-$(id -u); fi
w=$d/windows
announce() { # pid class title
    (umask 077; mkdir -p "$w") || return 1
    printf '%s\n%s\n' "$2" "$3" > "$w/.$1.tmp" && mv -f "$w/.$1.tmp" "$w/$1"
}
case "$1" in
    -d) echo "$w" ;;
    -p) [ $# -eq 4 ] || { echo "usage: $0 -p PID CLASS TITLE" >&2; exit 2; }
        announce "$2" "$3" "$4" ;;
    -r) rm -f "$w/$2" ;;
    *)  [ $# -ge 3 ] || { echo "usage: $0 CLASS TITLE COMMAND [ARG...]" >&2; exit 2; }
        announce $$ "$1" "$2" || exit 1
        shift 2
        exec "$@" ;;
esac
