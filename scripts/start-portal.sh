#!/usr/bin/env bash
# Builds the portal, makes sure its database is there (db/setup.sh) and starts it: fastcgi-mono-server4 on
# 127.0.0.1:9000 behind nginx on 127.0.0.1:8080. Logs, pids and nginx's temp files go under run/.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
web=$root/Portal
run=$root/run
mkdir -p "$run/nginx" "$run/temp"
dotnet build "$web/Portal.csproj" -nologo -v q
bash "$root/db/setup.sh"
for pid in "$run/nginx/nginx.pid" "$run/fastcgi.pid"; do
  [ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null && sleep 1 || true
done
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$web" /socket=tcp:127.0.0.1:9000 > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
sed -e "s|@RUN@|$run|g" -e "s|@WEB@|$web|g" "$root/scripts/portal-nginx.conf" > "$run/nginx/nginx.conf"
nginx -e "$run/nginx/error.log" -c "$run/nginx/nginx.conf" -p "$run/nginx"
echo "Portal started: open http://127.0.0.1:8080/EmployeeAbsenceReasons.aspx?number=<employee number>&date=<yyyy-MM-dd>"
