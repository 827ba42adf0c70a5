@echo off
rem Copies the folder %1 with its subfolders into the folder %2; %3 is the drive of %1.
%3
xcopy "%~1" "%~2" /E /I /Y
