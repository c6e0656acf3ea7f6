#!/usr/bin/env bash
# Installs what the build and the tests need (Debian packages), starts MariaDB on this machine for
# the MySQL, XPO and ODBC tests, builds src/, stubs/ and tests/, and runs every test under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
SUDO=; [ "$(id -u)" = 0 ] || SUDO=sudo

missing=$(for p in mono-complete xvfb xauth mariadb-server unixodbc odbc-mariadb; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
  $SUDO apt-get update
  $SUDO env DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi

mariadb-admin ping --silent 2>/dev/null || $SUDO service mariadb start
$SUDO mariadb -e "CREATE USER IF NOT EXISTS 'migration'@'localhost' IDENTIFIED BY 'migration';
  CREATE USER IF NOT EXISTS 'migration'@'127.0.0.1' IDENTIFIED BY 'migration';
  GRANT ALL ON *.* TO 'migration'@'localhost', 'migration'@'127.0.0.1';
  CREATE DATABASE IF NOT EXISTS migration_test;"
printf '[migration_test]\nDriver=MariaDB Unicode\nServer=127.0.0.1\nPort=3306\nDatabase=migration_test\n' | $SUDO odbcinst -i -s -l -r >/dev/null

# The tests reach MariaDB through these settings.
export MIGRATION_TEST_MYSQL="Server=127.0.0.1;Port=3306" MIGRATION_TEST_MYSQL_USER=migration MIGRATION_TEST_MYSQL_PASSWORD=migration
export MIGRATION_TEST_ODBC_DSN=migration_test MIGRATION_TEST_MYSQL_DATABASE=migration_test

dotnet build tests/CYMEVEL.Migration.Common.Tests.csproj
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/bin/Debug/net48/CYMEVEL.Migration.Common.Tests.dll -noshadow -xml tests/bin/results.xml "$@"

# The example must still build and run.
dotnet build examples/MigrationExample/MigrationExample.csproj
mono examples/MigrationExample/bin/Debug/net48/MigrationExample.exe
