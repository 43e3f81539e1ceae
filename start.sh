#!/bin/bash
# Sets up MariaDB, builds, starts the KRS register stand-in (stubs/KrsApi) in the background, then
# serves ServiceLogic in the foreground at the address in Service/appsettings.json.
set -e
cd "$(dirname "$0")"
bash baza.sh
dotnet build Krs.slnx
(cd stubs/KrsApi && exec dotnet bin/Debug/net10.0/KrsApi.dll) &
REJESTR=$!
trap 'kill $REJESTR' EXIT
cd Service
dotnet run --no-build
