#!/usr/bin/env bash
# Starts the SQL Server stand-in (stubs/SqlServer) and then the TORSATRA site on http://127.0.0.1:5000.
# The stand-in keeps its data in data/torsatra.db; delete that file to start afresh.
set -eu
cd "$(dirname "$0")"
PORT=14330
mkdir -p data
dotnet build stubs/SqlServer -nologo -v q
dotnet build src/TORSATRA -nologo -v q
dotnet run --no-build --project stubs/SqlServer -- --port $PORT --data data/torsatra.db --schema src/TORSATRA/Database \
    > data/sqlserver.log 2>&1 &
STANDIN=$!
trap 'kill $STANDIN 2>/dev/null' EXIT
for _ in $(seq 1 60); do
    grep -q "listening on" data/sqlserver.log 2>/dev/null && break
    sleep 1
done
ConnectionStrings__TORSATRADbContext="Server=127.0.0.1,$PORT;Database=TORSATRA;User Id=sa;Password=TorsatraLocal1;Encrypt=False;TrustServerCertificate=True" \
    dotnet run --no-build --project src/TORSATRA --urls http://127.0.0.1:5000
