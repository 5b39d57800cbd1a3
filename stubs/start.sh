#!/bin/bash
# Builds ZalraDex and starts it against the stand-ins: the stand-in server on 127.0.0.1:$PORT (started
# here unless it already runs; stop it with: kill $(cat stubs/Server/server.pid)), the stand-in web
# engine (MONO_BROWSER_ENGINE=webkit) and the stand-in shutdown.exe (stubs/Windows first on PATH).
set -e
cd "$(dirname "$0")/.."
PORT=${PORT:-8731}
dotnet build ZalraDex.sln --nologo -v q
out=src/bin/Debug/net48
if ! (echo > "/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then
  nohup mono stubs/Server/bin/Debug/net48/ZalraDexServer.exe "$PORT" > stubs/Server/server.log 2>&1 &
  echo $! > stubs/Server/server.pid
  sleep 2
fi
# The program's Domain setting: the stand-in server
sed -i "s#key=\"Domain\" value=\"[^\"]*\"#key=\"Domain\" value=\"http://127.0.0.1:$PORT\"#" "$out/ZalraDex.exe.config"
export MONO_BROWSER_ENGINE=webkit PATH="$PWD/stubs/Windows:$PATH"
exec mono "$out/ZalraDex.exe" "$@"
