#!/bin/bash
# Starts the program: installs what a new machine lacks, starts the repository's database, builds
# the Visio host with the add-in, runs the add-in's install step (its Installer, as an install tool
# runs it: scripts/install.cs), stores the repository connection to that database unless one is
# stored (scripts/connection.cs), then runs the host with the arguments given (a document to open;
# none: a new BPMN diagram), under xvfb-run when there is no display.
set -euo pipefail
cd "$(dirname "$0")/.."
source scripts/setup.sh
source scripts/database.sh
dotnet build example/VisioHost/VisioHost.csproj -c Release -nologo -v q
out=example/VisioHost/bin/Release
mcs -r:System.Configuration.Install scripts/install.cs -out:"$out/install.exe"
(cd "$out" && mono install.exe PelvoLin.ProcessModeler.Addin.dll >/dev/null)
mcs -r:"$out/PelvoLin.ProcessModeler.Database.dll" scripts/connection.cs -out:"$out/connection.exe"
(cd "$out" && mono connection.exe)
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1280x800x24" mono "$out/VisioHost.exe" "$@"
fi
exec mono "$out/VisioHost.exe" "$@"
