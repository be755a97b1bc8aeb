#!/bin/bash
# 启动网站：MariaDB、数据库与表结构、编译、fastcgi-mono-server4 与 nginx，均绑定 127.0.0.1
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
PORT="${PORT:-8080}"
FASTCGI="${FASTCGI:-9000}"
RUN="$ROOT/run"
WEBROOT="$ROOT/src/WebUI"
bash "$ROOT/scripts/setup.sh" PoliceHealth
dotnet build "$WEBROOT/WebUI.csproj" -nologo -v q
mkdir -p "$RUN"
[ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
[ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
sleep 1
(cd "$WEBROOT" && exec nohup fastcgi-mono-server4 /applications=/:"$WEBROOT" /socket=tcp:127.0.0.1:$FASTCGI > "$RUN/fastcgi.log" 2>&1) &
echo $! > "$RUN/fastcgi.pid"
sed -e "s#__PORT__#$PORT#g" -e "s#__FASTCGI__#$FASTCGI#g" -e "s#__RUN__#$RUN#g" -e "s#__WEBROOT__#$WEBROOT#g" \
    "$ROOT/deploy/nginx.conf" > "$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf"
echo "网站已启动：http://127.0.0.1:$PORT/"
