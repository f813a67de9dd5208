#!/bin/bash
# Prepara el servidor de base de datos que sustituye a SQL Server en esta máquina: arranca
# PostgreSQL y crea el rol de acceso y la base master a la que se conecta stubs/ScriptApplier.
# Uso: bash stubs/preparar-bd.sh [usuario] [clave]
set -e
usuario="${1:-configurador}"
clave="${2:-Clave.2026}"
service postgresql start
su postgres -c "psql -v ON_ERROR_STOP=1 -q -v usuario='$usuario' -v clave='$clave'" <<'SQL'
SELECT format('CREATE ROLE %I', :'usuario') WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = :'usuario')\gexec
ALTER ROLE :"usuario" LOGIN CREATEDB PASSWORD :'clave';
SELECT format('CREATE DATABASE master OWNER %I', :'usuario') WHERE NOT EXISTS (SELECT 1 FROM pg_database WHERE datname = 'master')\gexec
SQL
