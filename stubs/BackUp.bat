#!/bin/sh
# Stand-in for 003_UpdaterAppWPF/BackUp.bat where Windows' command processor and xcopy can't be had:
# a POSIX sh script of the same name that copies the folder $1 with its subfolders into the
# folder $2, overwriting; $3, the drive, has no use here.
mkdir -p "$2" && cp -R "$1/." "$2/"
