#!/usr/bin/env bash
# Starts the local backend: PostgreSQL (its user and database made when missing), then parse-server.
# With no arguments it serves in the foreground. With a command, it runs that command from the calling
# folder against the backend, with STUB_HOSTS pointing the game's hosts here, then stops the backend.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
service postgresql start >/dev/null
if su postgres -c "createuser book" 2>/dev/null; then
  echo "ALTER USER book PASSWORD :'password'" | su postgres -c "psql -q -v password=book"
  su postgres -c "createdb -O book book"
fi
export STUB_HOSTS="${STUB_HOSTS:-api.parse.com=127.0.0.1:1337 ipinfo.io=127.0.0.1:1337}"
if [ $# -eq 0 ]; then
  cd "$here" && exec node server.js
fi
node "$here/server.js" > "$here/backend.log" 2>&1 &
trap "kill $!" EXIT
for i in $(seq 60); do
  curl -sf http://127.0.0.1:1337/1/health >/dev/null && break
  sleep 1
done
"$@"
