#!/usr/bin/env bash
# 启动作业所需的本机服务器（仅 127.0.0.1），并建立设置文件所指的数据库和用户。
set -euo pipefail
cd "$(dirname "$0")/.."

# MariaDB：LIS 数据交换库（MM.LisDataTransfer.MariaDB）与珠海迪尔仪器数据库（Elledex.InstrumentConnector.Zalrerel）
if ! mysqladmin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null
fi
mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS lis_exchange;
CREATE DATABASE IF NOT EXISTS zalrerel;
CREATE USER IF NOT EXISTS 'lis'@'127.0.0.1' IDENTIFIED BY 'lis';
CREATE USER IF NOT EXISTS 'lis'@'localhost' IDENTIFIED BY 'lis';
GRANT ALL ON lis_exchange.* TO 'lis'@'127.0.0.1';
GRANT ALL ON lis_exchange.* TO 'lis'@'localhost';
GRANT ALL ON zalrerel.* TO 'lis'@'127.0.0.1';
GRANT ALL ON zalrerel.* TO 'lis'@'localhost';
SQL

mysql zalrerel < stubs/InstrumentDatabases/zalrerel.sql

# PostgreSQL：LIS 数据交换库（MM.LisDataTransfer.PostgreSQL）
service postgresql start >/dev/null
for i in $(seq 1 30); do pg_isready -h 127.0.0.1 -q && break; sleep 1; done
su postgres -c "psql -qtc \"SELECT 1 FROM pg_roles WHERE rolname = 'lis'\"" | grep -q 1 \
    || su postgres -c "psql -qc \"CREATE ROLE lis LOGIN PASSWORD 'lis'\""
su postgres -c "psql -qtc \"SELECT 1 FROM pg_database WHERE datname = 'lis_exchange'\"" | grep -q 1 \
    || su postgres -c "psql -qc \"CREATE DATABASE lis_exchange OWNER lis\""

# PostgreSQL：迈瑞仪器数据库（Elledex.InstrumentConnector.Mr）
su postgres -c "psql -qtc \"SELECT 1 FROM pg_database WHERE datname = 'mr'\"" | grep -q 1 \
    || su postgres -c "psql -qc \"CREATE DATABASE mr OWNER lis\""
PGPASSWORD=lis psql -q -o /dev/null -c "SET client_min_messages = warning" -h 127.0.0.1 -U lis -d mr -v ON_ERROR_STOP=1 -f stubs/InstrumentDatabases/mr.sql

# FTP：Myla 与 VITEK2的结果文件，各用户一个目录
FTP_ROOT=/tmp/elledex-ftp
mkdir -p "$FTP_ROOT/myla" "$FTP_ROOT/vitek2"
if ! (exec 3<>/dev/tcp/127.0.0.1/2121) 2>/dev/null; then
    nohup /usr/bin/python3 scripts/ftpserver.py "$FTP_ROOT" >/tmp/elledex-ftp.log 2>&1 &
    for i in $(seq 1 30); do (exec 3<>/dev/tcp/127.0.0.1/2121) 2>/dev/null && break; sleep 0.5; done
fi
