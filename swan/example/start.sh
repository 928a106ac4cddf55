#!/bin/bash
# Usage: start.sh PORT. Builds the library into bin/ and serves this site on 127.0.0.1:PORT
# through nginx and fastcgi-mono-server4 (on PORT+1) until it is stopped.
set -e
SITE=$(cd "$(dirname "$0")" && pwd)
PORT=${1:-8080}
dotnet build "$SITE/../../Library.csproj" -o "$SITE/bin" > /dev/null
RUN=$(mktemp -d)
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
events {}
http {
    access_log off;
    client_body_temp_path $RUN;
    client_body_buffer_size 1m;
    server {
        listen 127.0.0.1:$PORT;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME $SITE\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$((PORT + 1));
        }
    }
}
CONF
trap 'kill $(jobs -p) 2> /dev/null; rm -rf "$RUN"' EXIT
trap exit INT TERM
cd "$SITE"
fastcgi-mono-server4 /applications=/:$SITE/ /socket=tcp:127.0.0.1:$((PORT + 1)) &
nginx -e "$RUN/error.log" -c "$RUN/nginx.conf" &
wait
