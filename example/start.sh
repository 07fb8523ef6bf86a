#!/usr/bin/env bash
# Builds the web part, deploys it into the site folder as a solution deployment would, and serves
# the example page on 127.0.0.1 with fastcgi-mono-server4 behind nginx until stopped (Ctrl+C).
# Settings: PORT (8080), FASTCGI_PORT (PORT+1), SITE_DIR (.site) and SHAREPOINT_FARM_FILE
# (SITE_DIR/farm.xml, kept from earlier runs).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-$((PORT + 1))}
SITE_DIR=${SITE_DIR:-$root/.site}
mkdir -p "$SITE_DIR" && SITE_DIR=$(cd "$SITE_DIR" && pwd)
export SHAREPOINT_FARM_FILE=${SHAREPOINT_FARM_FILE:-$SITE_DIR/farm.xml}

dotnet build "$root/src/Jaldevex.FontsizeChange.csproj" -c Release
www=$SITE_DIR/www
rm -rf "$www"
mkdir -p "$www/bin" "$www/_CONTROLTEMPLATES/Jaldevex.FontsizeChange/FontsizeChange" "$www/_layouts/images" "$SITE_DIR/nginx"
cp "$root"/src/bin/Release/net48/*.dll "$www/bin/"
cp "$root/src/FontsizeChange/FontsizeChangeUserControl.ascx" "$www/_CONTROLTEMPLATES/Jaldevex.FontsizeChange/FontsizeChange/"
cp -r "$root/src/Images/Jaldevex.FontsizeChange" "$www/_layouts/images/"
cp "$root/example/default.aspx" "$root/example/Global.asax" "$root/example/web.config" "$www/"
[ -f "$SHAREPOINT_FARM_FILE" ] || cp "$root/example/farm.xml" "$SHAREPOINT_FARM_FILE"

nginx_dir=$SITE_DIR/nginx
cat > "$nginx_dir/nginx.conf" <<EOF
pid $nginx_dir/nginx.pid;
error_log $nginx_dir/error.log;
events {}
http {
    include /etc/nginx/mime.types;
    access_log $nginx_dir/access.log;
    client_body_temp_path $nginx_dir/client_body;
    fastcgi_temp_path $nginx_dir/fastcgi;
    proxy_temp_path $nginx_dir/proxy;
    uwsgi_temp_path $nginx_dir/uwsgi;
    scgi_temp_path $nginx_dir/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $www;
        index default.aspx;
        location /_layouts/ {
        }
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
EOF

fastcgi-mono-server4 /applications=/:"$www" /socket=tcp:127.0.0.1:$FASTCGI_PORT &
fastcgi=$!
nginx -p "$nginx_dir" -e "$nginx_dir/error.log" -c "$nginx_dir/nginx.conf" -g 'daemon off;' &
nginx=$!
trap 'exit 143' INT TERM
trap 'kill $fastcgi $nginx 2>/dev/null; wait' EXIT
echo "Serving http://127.0.0.1:$PORT/"
wait -n
