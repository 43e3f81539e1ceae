#!/bin/bash
# Sets up MariaDB, builds, then serves ServiceLogic in the foreground at the address in
# 003_Service/appsettings.json.
set -e
cd "$(dirname "$0")"
bash baza.sh
dotnet build Krs.slnx
cd 003_Service
exec dotnet run --no-build
