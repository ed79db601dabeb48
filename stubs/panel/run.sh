#!/usr/bin/env bash
# Sets up and starts the shop-panel stand-in (panel.py), or undoes all of it:
#   stubs/panel/run.sh start   a local CA trusted by the system and Mono (update-ca-certificates),
#                              a server certificate for shop.test and the two fixed hosts the code
#                              names, those hosts mapped to 127.0.0.1 in /etc/hosts, then panel.py
#                              on PANEL_PORT (8443) and on 443 for the fixed hosts. Needs root.
#   stubs/panel/run.sh stop    stops it and removes the hosts lines and the CA.
# PANEL_DIR (default /tmp/fiskalizator-panel) holds the keys, state.json and what the panel received.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dir=${PANEL_DIR:-/tmp/fiskalizator-panel}
port=${PANEL_PORT:-8443}
hosts="shop.test www.app-updates.example licence.example"
mark="# fiskalizator-panel-stand-in"
ca=/usr/local/share/ca-certificates/fiskalizator-panel-stand-in.crt
cn="Fiskalizator panel stand-in CA"

stop() {
  if [ -f "$dir/pid" ]; then kill "$(cat "$dir/pid")" 2>/dev/null || true; rm -f "$dir/pid"; fi
  grep -v "$mark" /etc/hosts > "$dir/hosts" || true
  cat "$dir/hosts" > /etc/hosts
  if [ -f "$ca" ]; then rm -f "$ca"; update-ca-certificates --fresh > /dev/null 2>&1; fi
  # Mono's own store keeps what cert-sync copied into it: remove the stand-in's CAs there too.
  grep -la "$cn" /usr/share/.mono/certs/Trust/* 2> /dev/null | xargs -r rm -f || true
}

case "${1:-}" in
start)
  mkdir -p "$dir"
  stop
  if python3 -c "import socket; socket.create_connection(('127.0.0.1', $port), 1)" 2> /dev/null; then
    echo "port $port is already in use" >&2; exit 1
  fi
  cd "$dir"
  openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.pem -days 30 -subj "/CN=$cn $(date +%s%N)" 2> /dev/null
  openssl req -newkey rsa:2048 -nodes -keyout server.key -out server.csr -subj "/CN=shop.test" 2> /dev/null
  echo "subjectAltName=$(echo $hosts | sed 's/\([^ ]*\)/DNS:\1/g; s/ /,/g')" > server.ext
  openssl x509 -req -in server.csr -CA ca.pem -CAkey ca.key -CAcreateserial -days 30 -out server.pem -extfile server.ext 2> /dev/null
  openssl genrsa -out rsa.key 2048 2> /dev/null
  [ -f state.json ] || echo '{"shop": {"login": "admin", "password": "secret", "client_id": 1, "currencies": ["PLN"], "instanceAccessKey": ""}}' > state.json
  cp ca.pem "$ca"
  update-ca-certificates > /dev/null 2>&1
  echo "127.0.0.1 $hosts $mark" >> /etc/hosts
  nohup python3 "$here/panel.py" --port "$port" --port 443 --state "$dir/state.json" --cert server.pem --key server.key \
    --rsa rsa.key --ca-cert ca.pem --ca-key ca.key > panel.log 2>&1 &
  echo $! > pid
  for _ in $(seq 50); do
    if python3 -c "import socket; socket.create_connection(('127.0.0.1', $port), 1)" 2> /dev/null; then exit 0; fi
    sleep 0.2
  done
  echo "panel stand-in did not start: $(cat panel.log)" >&2; exit 1 ;;
stop)
  mkdir -p "$dir"; stop ;;
*)
  echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
