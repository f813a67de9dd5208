#!/bin/bash
# Sustituto del instalador del servidor, que no existe en esta máquina: deja en la carpeta dada una
# instalación de muestra (la carpeta instalacion/ de al lado) y escribe los valores del registro que
# lee el configurador en un almacén de registro de Mono dentro de esa carpeta (registro/, para
# MONO_REGISTRY_PATH). Las rutas del registro van con diagonal invertida, como en Windows; el
# programa corre con MONO_IOMAP=all.
# Uso: bash stubs/instalador.sh <carpeta>
set -e
mkdir -p "$1"
destino="$(cd "$1" && pwd)"
muestra="$(cd "$(dirname "$0")/instalacion" && pwd)"

rm -rf "$destino/Programas" "$destino/Datos" "$destino/registro"
cp -r "$muestra/Programas" "$destino/"
mkdir -p "$destino/Programas/ClienteADD" "$destino/Programas/Hoja Electronica ADD" "$destino/Programas/Reconstruye Asociacion"
mkdir -p "$destino/Datos/Dalriren" "$destino/Datos/Formatos Digitales" "$destino/Datos/AdminPAQ"
# El ejecutable vacío deja a System.Configuration abrir Dalriren.exe.config.
: > "$destino/Programas/Servidor de Aplicaciones/Dalriren.exe"
# Sin permisos de escritura para los demás hasta que cacls (stubs/cmd.exe) los conceda.
chmod -R go-w "$destino/Programas"

base="${destino//\//\\}"

llave()
{
    local carpeta="$destino/registro/LocalMachine/software/computación en acción, sa cv/$(echo "$1" | tr '[:upper:]' '[:lower:]')"
    shift
    mkdir -p "$carpeta"
    {
        echo "<values>"
        while [ $# -gt 0 ]; do
            echo "  <value name=\"$1\" type=\"string\">$2</value>"
            shift 2
        done
        echo "</values>"
    } > "$carpeta/values.xml"
}

llave "LORLEREL I Servidor de Aplicaciones" DIRECTORIOBASE "$base\\Programas" DIRECTORIODATOS "$base\\Datos\\Dalriren"
llave "LORLEREL I Formatos Digitales" DIRECTORIOBASE "$base\\Programas\\Formatos Digitales" DIRECTORIODATOS "$base\\Datos\\Formatos Digitales"
llave "LORLEREL I Almacen Digital" DIRECTORIOBASE "$base\\Programas" TIPOINSTALACION "302"
llave "AdminPAQ" DIRECTORIODATOS "$base\\Datos\\AdminPAQ"

echo "Instalación de muestra en $destino; registro en $destino/registro"
