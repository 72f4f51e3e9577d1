#!/bin/sh
# xaml-compiler.sh - run the WinUI 3 XAML compiler (Windows App SDK's tools/net472/XamlCompiler.exe) under Mono
# on Linux, so that a WinUI 3 project compiles with `dotnet build` (compile only; the app itself needs Windows).
#
# Usage:
#   dotnet build -p:XamlCompilerExePath=/path/to/xaml-compiler.sh -p:DisableXbfGeneration=true
# (MSBuild runs it as: xaml-compiler.sh obj/.../input.json obj/.../output.json, once per pass; diagnostics,
#  including stack traces of internal errors, end up in MSBuildLogEntries of output.json.)
# XBF generation needs the Windows-only GenXbf.dll, hence DisableXbfGeneration=true (the .xaml files are
# packaged as they are instead of being compiled to .xbf).
# Other Windows-only build steps are not XAML's: a self-contained Windows App SDK app also needs a Platform
# (-p:Platform=x64), an mt.exe stand-in (-p:ManifestTool=/path/to/mt.sh, next to this script) and no PRI
# generation (-p:AppxGeneratePriEnabled=false; MakePri.exe). All but Platform can go in Directory.Build.props:
#   <PropertyGroup Condition="'$(OS)' != 'Windows_NT'">
#     <XamlCompilerExePath>/path/to/xaml-compiler.sh</XamlCompilerExePath>
#     <DisableXbfGeneration>true</DisableXbfGeneration>
#     <ManifestTool>/path/to/mt.sh</ManifestTool>
#     <AppxGeneratePriEnabled>false</AppxGeneratePriEnabled>
#   </PropertyGroup>
#
# Needs: mono (6.x, with mcs and Mono.Cecil as in mono-devel), gcc, and a .NET runtime (libcoreclr.so; the one
# running `dotnet build` is used): the compiler reads metadata through the CLR's COM metadata API, which
# Mono lacks, so CoreCLR's own implementation (MetaDataGetDispenser) is loaded into the Mono process.
# Files next to this script: kernel32shim.c (Win32 calls: file mapping; ole32 CoCreateInstance -> CoreCLR's
# dispenser) and patch-xamlcompiler.cs (Mono.Cecil patch of a copy of XamlCompiler.exe around six gaps of
# Mono's class library/JIT, plus one resource-name bug of the exe itself; see that file).
# Built/patched once into $XAMLSHIM_CACHE (default ~/.cache/xamlshim); the NuGet package is not modified.
#
# Environment (all optional):
#   XAMLCOMPILER_EXE      XamlCompiler.exe to run (default: found from GenXbfPath in input.json, i.e. the
#                         tools/net472 folder of the Microsoft.WindowsAppSDK.WinUI package the project uses)
#   XAMLSHIM_CORECLR_DIR  folder holding libcoreclr.so + System.Private.CoreLib.dll (default: newest
#                         shared/Microsoft.NETCore.App/* of the dotnet in $DOTNET_HOST_PATH or on PATH)
#   XAMLSHIM_CACHE        cache folder;  MONO_CECIL: path of Mono.Cecil.dll;  MONO: mono executable
set -eu
here=$(dirname "$(readlink -f "$0")")
die() { echo "xaml-compiler.sh: error: $*" >&2; exit 1; }
[ $# -ge 2 ] || die "usage: $0 input.json output.json (called by the WinUI XAML compiler targets)"
mono=${MONO:-mono}
command -v "$mono" >/dev/null || die "mono not found"

exe=${XAMLCOMPILER_EXE:-}
if [ -z "$exe" ]; then  # "GenXbfPath":".../buildTransitive/../tools/net6.0/../" -> .../tools/net472/XamlCompiler.exe
    tools=$(sed -n 's/.*"GenXbfPath":"\([^"]*\)".*/\1/p' "$1")
    [ -n "$tools" ] || die "no GenXbfPath in $1; set XAMLCOMPILER_EXE"
    exe=$tools/net472/XamlCompiler.exe
fi
[ -f "$exe" ] || die "XamlCompiler.exe not found at $exe"

# After a failed C# pre-compile the targets call the compiler once more (CompileMode OnErrorShutdown) so that the
# in-process task drops its shared state. A fresh process has none: it would only redo pass 2 without the
# project's assembly and add a spurious WMC9999 NullReferenceException next to the real C# error. Skip it.
if grep -q '"CompileMode":"OnErrorShutdown"' "$1"; then
    echo '{"GeneratedCodeFiles":[],"GeneratedXamlFiles":[],"GeneratedXbfFiles":[],"GeneratedXamlPagesFiles":[],"MSBuildLogEntries":[]}' > "$2"
    exit 0
fi
exe_dir=$(cd "$(dirname "$exe")" && pwd -P)

cache=${XAMLSHIM_CACHE:-${XDG_CACHE_HOME:-${HOME:-/tmp}/.cache}/xamlshim}
mkdir -p "$cache"
tmp=.tmp.$$

# 1. native shim
so=$cache/libkernel32shim.so
if [ ! -f "$so" ] || [ "$here/kernel32shim.c" -nt "$so" ]; then
    gcc -shared -fPIC -O2 -o "$so$tmp" "$here/kernel32shim.c" -ldl || die "gcc failed"
    mv -f "$so$tmp" "$so"
fi

# 2. Mono config: the system one (which sends kernel32.dll to __Internal) + our dllmaps, listed last to win
base_config=${MONO_CONFIG:-}
[ -n "$base_config" ] || for c in "$(dirname "$(command -v "$mono")")/../etc/mono/config" /etc/mono/config; do
    [ -f "$c" ] && base_config=$c && break
done
config=$cache/mono.config
{   [ -n "$base_config" ] && sed '/<\/configuration>/d' "$base_config" || echo "<configuration>"
    for dll in kernel32.dll kernel32 ole32.dll ole32; do echo "  <dllmap dll=\"i:$dll\" target=\"$so\"/>"; done
    echo "</configuration>"
} > "$config$tmp" && mv -f "$config$tmp" "$config"

# 3. patched copy of XamlCompiler.exe (keyed by its content), next to links to its dependencies
patcher=$cache/patch-xamlcompiler.exe
if [ ! -f "$patcher" ] || [ "$here/patch-xamlcompiler.cs" -nt "$patcher" ]; then
    cecil=${MONO_CECIL:-$(ls -d "$(dirname "$(command -v "$mono")")"/../lib/mono/gac/Mono.Cecil/0.1[0-9]*/Mono.Cecil.dll 2>/dev/null | sort -V | tail -n 1)}
    [ -f "$cecil" ] || die "Mono.Cecil.dll (0.10+) not found; set MONO_CECIL"
    cp -f "$cecil" "$cache/Mono.Cecil.dll$tmp" && mv -f "$cache/Mono.Cecil.dll$tmp" "$cache/Mono.Cecil.dll"
    mcs -nologo -r:"$cecil" -out:"$patcher$tmp" "$here/patch-xamlcompiler.cs" >&2 || die "mcs failed"
    mv -f "$patcher$tmp" "$patcher"
fi
patched=$cache/xc-$(cksum < "$exe" | cut -d' ' -f1)
if [ ! -f "$patched/XamlCompiler.exe" ] || [ "$patcher" -nt "$patched/XamlCompiler.exe" ]; then
    mkdir -p "$patched"
    for f in "$exe_dir"/*; do [ "${f##*/}" = XamlCompiler.exe ] || ln -sf "$f" "$patched/"; done
    "$mono" "$patcher" "$exe" "$patched/XamlCompiler.exe$tmp" || die "patching $exe failed"
    mv -f "$patched/XamlCompiler.exe$tmp" "$patched/XamlCompiler.exe"
fi

# 4. CoreCLR for the metadata API
coreclr=${XAMLSHIM_CORECLR_DIR:-}
if [ -z "$coreclr" ]; then
    dotnet=${DOTNET_HOST_PATH:-$(command -v dotnet || true)}
    [ -n "$dotnet" ] || die "dotnet not found; set XAMLSHIM_CORECLR_DIR"
    coreclr=$(ls -d "$(dirname "$(readlink -f "$dotnet")")"/shared/Microsoft.NETCore.App/*/ | sort -V | tail -n 1)
fi
[ -f "$coreclr/libcoreclr.so" ] || die "libcoreclr.so not found in '$coreclr'; set XAMLSHIM_CORECLR_DIR"

grep -q '"DisableXbfGeneration":false' "$1" && grep -q '"IsPass1":false' "$1" &&
    echo "xaml-compiler.sh: note: XBF generation needs the Windows-only GenXbf.dll; build with -p:DisableXbfGeneration=true" >&2
# DOTNET_EnableDiagnostics=0: the embedded CoreCLR needs no debugger/IPC threads, pipes or sockets
MONO_CONFIG=$config XAMLSHIM_CORECLR_DIR=$coreclr DOTNET_EnableDiagnostics=0 exec "$mono" "$patched/XamlCompiler.exe" "$@"
