#!/bin/bash
# 安装所需的 Debian 软件包，启动 MariaDB，创建数据库 $1 (默认 PoliceHealth) 并载入表结构
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
DB="${1:-PoliceHealth}"
PACKAGES="mono-devel libmono-system-web-mvc3.0-cil libmono-system-web-webpages2.0-cil mono-fastcgi-server4 nginx-light mariadb-server libgdiplus"
if ! dpkg -s $PACKAGES >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $PACKAGES >/dev/null
fi
if ! mysqladmin ping --silent 2>/dev/null; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mysqld_safe --user=mysql >/dev/null 2>&1 &)
    for i in $(seq 60); do mysqladmin ping --silent 2>/dev/null && break; sleep 1; done
fi
mysql -uroot <<SQL
CREATE DATABASE IF NOT EXISTS \`$DB\` DEFAULT CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'police'@'127.0.0.1' IDENTIFIED BY 'police';
CREATE USER IF NOT EXISTS 'police'@'localhost' IDENTIFIED BY 'police';
GRANT ALL ON \`$DB\`.* TO 'police'@'127.0.0.1';
GRANT ALL ON \`$DB\`.* TO 'police'@'localhost';
SQL
mysql -uroot "$DB" < "$ROOT/src/DomainModel/Schema.sql"
