#!/bin/sh
# Arranca el ejemplo del dock bajo Mono y Xvfb, con un DockPlataformas.json y una cache de juegos
# hechos para esta ejecución en una carpeta temporal (XDG_DATA_HOME hace de %LocalAppData%).
# Uso: sh run.sh [segundos]   (sin segundos corre hasta Ctrl+C)
set -e
cd "$(dirname "$0")"
dotnet build InutilDock.Example.csproj -nologo -v q

DATOS=$(mktemp -d)
RAIZ="$DATOS/Inutil_Launcher"
mkdir -p "$RAIZ"
cat > "$RAIZ/DockPlataformas.json" <<'JSON'
[
  { "nombre": "Steam", "iconPath": "steam.png", "esValida": true, "json": "steam_cache.json" },
  { "nombre": "PC Games", "iconPath": "pcgames.png", "esValida": true, "json": "pcgame_cache.json" }
]
JSON
cat > "$RAIZ/steam_cache.json" <<'JSON'
[
  { "nombre": "Juego uno", "ejecutable": "/bin/true", "iconPath": "" },
  { "nombre": "Juego dos", "ejecutable": "/bin/echo", "iconPath": "" }
]
JSON
echo '[]' > "$RAIZ/pcgame_cache.json"

if [ -n "$1" ]; then
  XDG_DATA_HOME="$DATOS" timeout "$1" xvfb-run -a mono bin/Debug/net48/InutilDock.Example.exe || true
else
  XDG_DATA_HOME="$DATOS" xvfb-run -a mono bin/Debug/net48/InutilDock.Example.exe
fi
rm -rf "$DATOS"
