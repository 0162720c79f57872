@echo off
rem Stand-in of the Renvira OTS game client, served by stubs/site for trying the launcher.
echo Renvira OTS - klient testowy (zastepstwo prawdziwej gry).
pause
