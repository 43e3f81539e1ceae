#!/bin/bash
# Installs MariaDB from Debian's packages when missing, starts it, and creates the database, its
# user (login and password from Service/appsettings.json) and the schema. Safe to run again.
set -e
cd "$(dirname "$0")"
if ! [ -x /usr/sbin/mariadbd ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
if ! mariadb-admin ping --silent 2>/dev/null; then
    service mariadb start
fi
read -r LOGIN HASLO < <(python3 -c 'import json; b = json.load(open("Service/appsettings.json"))["Baza"]; print(b["Login"], b["Haslo"])')
mariadb < Logic/sql/firmy.sql
mariadb -e "CREATE USER IF NOT EXISTS '$LOGIN'@'%' IDENTIFIED BY '$HASLO'; GRANT ALL ON firmy.* TO '$LOGIN'@'%';"
