#!/usr/bin/env bash
# Starts the Collections Export site: builds it if needed, creates its database from
# site/Schema.sql when the file is new, and serves site/ on 127.0.0.1:PORT with Debian's
# mono-fastcgi-server4 behind nginx. Usage: ./start.sh [PORT]   (default 8080)
set -euo pipefail
cd "$(dirname "$0")"
PORT="${1:-8080}"
SITE="$PWD/site"
RUN="$PWD/.run/$PORT"
[ -f site/bin/Welririx.dll ] || dotnet build Welririx.csproj >&2
DB="$SITE/$(sed -n 's/.*key="DatabaseFile" value="\([^"]*\)".*/\1/p' site/Web.config)"
mkdir -p "$RUN" "$(dirname "$DB")"
[ -f "$DB" ] || sqlite3 "$DB" < site/Schema.sql
rm -f "$RUN/fastcgi.sock"
cat > "$RUN/nginx.conf" <<EOF
user root;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $RUN/body; fastcgi_temp_path $RUN/fastcgi; proxy_temp_path $RUN/proxy;
  uwsgi_temp_path $RUN/uwsgi; scgi_temp_path $RUN/scgi;
  include /etc/nginx/mime.types;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    index Default.aspx;
    location ~ \.(css|html)$ { }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_index Default.aspx;
      fastcgi_pass unix:$RUN/fastcgi.sock;
    }
  }
}
EOF
trap 'kill $(jobs -p) 2>/dev/null || true' EXIT INT TERM
fastcgi-mono-server4 /applications=/:"$SITE" /socket=unix:"$RUN/fastcgi.sock" /printlog=false > "$RUN/fastcgi.log" 2>&1 &
nginx -c "$RUN/nginx.conf" -g 'daemon off;' &
echo "Collections Export is at http://127.0.0.1:$PORT/"
wait
