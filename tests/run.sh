#!/usr/bin/env bash
# Builds the library and runs every test. Each file in tests/services/ starts a server or stand-in
# that the tests need, and adds the command that stops it to STOP; all are stopped at the end.
set -eu
cd "$(dirname "$0")/.."
export TEST_TMP=$(mktemp -d)
STOP=()
stop_all() {
    for ((i = ${#STOP[@]} - 1; i >= 0; i--)); do eval "${STOP[$i]}" || true; done
    rm -rf "$TEST_TMP"
}
trap stop_all EXIT
# Mono keeps the registry in files: CurrentUser under HOME, the machine hives under MONO_REGISTRY_PATH.
# dotnet keeps its own folders and NuGet packages where they were.
export DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}" NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
export HOME="$TEST_TMP/home" MONO_REGISTRY_PATH="$TEST_TMP/registry" MONO_IOMAP=all
mkdir -p "$HOME" "$MONO_REGISTRY_PATH"
for service in tests/services/*.sh; do
    [ -e "$service" ] && . "$service"
done
dotnet build tests/OpenApi.Tests
# The tests' config takes the servers' addresses: each %VARIABLE% of app.config is filled in from the environment.
perl -pe 's/%(\w+)%/$ENV{$1}/g' tests/OpenApi.Tests/app.config >tests/OpenApi.Tests/bin/Debug/net48/OpenApi.Tests.dll.config
dotnet test tests/OpenApi.Tests --no-build "$@"
