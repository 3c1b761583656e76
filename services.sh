#!/usr/bin/env bash
# Starts what the jobs need on this machine, as root: PostgreSQL, Azurite (Blob storage) and the
# voice AI stand-in. Safe to run again: what already runs is left alone. Logs go to .services/.
set -e
cd "$(dirname "$0")"
mkdir -p .services

if ! command -v pg_ctlcluster >/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
cluster=$(pg_lsclusters -h | head -n 1)
pg_ctlcluster $(echo "$cluster" | awk '{print $1, $2}') start >/dev/null 2>&1 || true
until su postgres -c "psql -qc \"ALTER USER postgres PASSWORD 'postgres'\"" >/dev/null 2>&1; do sleep 1; done

[ -x node_modules/.bin/azurite-blob ] || npm install --silent --no-audit --no-fund >/dev/null
if ! (exec 3<>/dev/tcp/127.0.0.1/10000) 2>/dev/null; then
    nohup node_modules/.bin/azurite-blob --blobHost 127.0.0.1 --blobPort 10000 --location .services/azurite \
        --skipApiVersionCheck --disableTelemetry >.services/azurite.log 2>&1 </dev/null &
fi

if ! (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; then
    dotnet build stubs/VoiceAi -o .services/voiceai -v q >.services/voiceai-build.log
    nohup dotnet .services/voiceai/VoiceAi.dll --urls http://127.0.0.1:5080 >.services/voiceai.log 2>&1 </dev/null &
fi

for port in 10000 5080; do
    until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 1; done
done
echo "services ready"
