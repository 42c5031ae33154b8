#!/usr/bin/env bash
# Starts Track-IT Web edition on this machine: PostgreSQL, the SQL Server stand-in (stubs/SqlServer),
# fastcgi-mono-server4 and nginx, in the background; returns once http://127.0.0.1:8080/login.aspx answers.
#   ./start.sh        build if needed, create the company databases when missing, start
#   ./start.sh stop   end what it started, by the pids in .run/
# TRACKIT_FRESH=1 ./start.sh gives the company databases anew (test.sh uses it).
set -eu
top=$(cd "$(dirname "$0")" && pwd)
run=$top/.run
site=$top/TrackITWeb/site
pgbin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
standin=$top/stubs/SqlServer/bin/Release/net10.0/SqlServer.dll
# the cluster lives where the postgres user can reach it, whatever folder the checkout is in
pgdata=/tmp/trackit-pg-$(echo "$top" | md5sum | cut -c1-8)
mkdir -p "$run"

stop() {
	for name in nginx fastcgi sqlserver; do
		if [ -f "$run/$name.pid" ]; then
			kill "$(cat "$run/$name.pid")" 2>/dev/null || true
			rm -f "$run/$name.pid"
		fi
	done
	if [ -f "$pgdata/postmaster.pid" ]; then
		runuser -u postgres -- "$pgbin/pg_ctl" -D "$pgdata" -m fast -w stop >/dev/null || true
	fi
}

if [ "${1:-}" = "stop" ]; then
	stop
	exit 0
fi

# build if needed
if [ ! -f "$site/bin/TrackITWeb.dll" ] || [ -n "$(find "$top/TrackITComponent/src" "$top/TrackITWeb/src" -newer "$site/bin/TrackITWeb.dll" -print -quit)" ]; then
	dotnet build -c Release -v q -nologo "$top/TrackITWeb/TrackITWeb.csproj"
fi
if [ ! -f "$standin" ] || [ -n "$(find "$top/stubs/SqlServer" -name '*.cs' -newer "$standin" -print -quit)" ]; then
	dotnet build -c Release -v q -nologo "$top/stubs/SqlServer/SqlServer.csproj"
fi

# PostgreSQL: a cluster of its own, trusted on 127.0.0.1:5432
if [ ! -d "$pgdata" ]; then
	install -d -o postgres -g postgres "$pgdata"
	runuser -u postgres -- "$pgbin/initdb" -D "$pgdata" -U postgres --auth=trust -E UTF8 >/dev/null
fi
if ! runuser -u postgres -- "$pgbin/pg_ctl" -D "$pgdata" status >/dev/null 2>&1; then
	runuser -u postgres -- "$pgbin/pg_ctl" -D "$pgdata" -l "$pgdata/server.log" -w \
		-o "-p 5432 -c listen_addresses=127.0.0.1 -k /tmp" start >/dev/null
fi

# the company databases named in database.xml: the first gets the sample data
first=1
for db in $(grep -o '<DATABASE[^>]*>[^<]*' "$site/database.xml" | sed 's/.*>//'); do
	name=$(echo "$db" | tr 'A-Z' 'a-z')
	if [ -n "${TRACKIT_FRESH:-}" ]; then
		dotnet "$standin" --drop "$name"
	fi
	if ! runuser -u postgres -- psql -h 127.0.0.1 -U postgres -lqtA | cut -d'|' -f1 | grep -qx "$name"; then
		files="$top/TrackITComponent/schema.sql"
		[ $first = 1 ] && files="$files $top/stubs/sample.sql"
		dotnet "$standin" --load "$name" $files
	fi
	first=0
done

# the SQL Server stand-in on 1433
if ! [ -f "$run/sqlserver.pid" ] || ! kill -0 "$(cat "$run/sqlserver.pid")" 2>/dev/null; then
	nohup dotnet "$standin" >"$run/sqlserver.log" 2>&1 &
	echo $! >"$run/sqlserver.pid"
fi

# the site: fastcgi-mono-server4 on 9000 behind nginx on 8080
if ! [ -f "$run/fastcgi.pid" ] || ! kill -0 "$(cat "$run/fastcgi.pid")" 2>/dev/null; then
	nohup fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 >"$run/fastcgi.log" 2>&1 &
	echo $! >"$run/fastcgi.pid"
fi
if ! [ -f "$run/nginx.pid" ] || ! kill -0 "$(cat "$run/nginx.pid")" 2>/dev/null; then
	cat >"$run/nginx.conf" <<CONF
user root;
pid $run/nginx.pid;
error_log $run/nginx.log;
events {}
http {
	access_log off;
	include /etc/nginx/mime.types;
	server {
		listen 127.0.0.1:8080;
		root $site;
		index login.aspx;
		location ~ \.(aspx|asmx|ashx|axd)\$ {
			include /etc/nginx/fastcgi_params;
			fastcgi_pass 127.0.0.1:9000;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
		}
	}
}
CONF
	nginx -c "$run/nginx.conf" -p "$run"
fi

for i in $(seq 1 180); do
	if curl -sf -o /dev/null "http://127.0.0.1:8080/login.aspx"; then
		echo "Track-IT Web edition: http://127.0.0.1:8080/login.aspx"
		exit 0
	fi
	sleep 1
done
echo "start.sh: login.aspx did not answer; see $run/*.log" >&2
exit 1
