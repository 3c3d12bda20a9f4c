#!/bin/bash
# Builds SystemBackup and SystemRestore, runs them under Mono on folders made here,
# and checks the exit code and the files on disk.
set -u
root="$(cd "$(dirname "$0")/.." && pwd)"
backup_dir="$root/SystemBackup"
restore_dir="$root/SystemRestore"
dotnet build -nologo -v q "$backup_dir/SystemBackup.csproj" || exit 1
dotnet build -nologo -v q "$restore_dir/SystemRestore.csproj" || exit 1
backup_exe="$backup_dir/bin/Debug/net48/SystemBackup.exe"
restore_exe="$restore_dir/bin/Debug/net48/SystemRestore.exe"

passed=0
failed=0
ok() { if [ "$1" = 0 ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $case: $2"; fi; }
expect_file() { [ "$(cat "$1" 2>/dev/null)" = "$2" ]; ok $? "$1 should hold '$2'"; }
expect_code() { [ "$1" = "$2" ]; ok $? "exit code $1, expected $2"; }

# A new working folder and HOME for each case.
tmp="$(mktemp -d)"
trap 'rm -rf "$tmp"' EXIT
new_case() {
    case="$1"
    cd "$(mktemp -d -p "$tmp")"
    export HOME="$(mktemp -d -p "$tmp")"
}
# put_file FOLDER NAME CONTENT
put_file() { mkdir -p "$1"; printf '%s' "$3" > "$1/$2"; }
run() { out="$(mono "$1")"; code=$?; }

inst2020='C:\ScoolProKaikei\SpKaikei2020'
inst2021='C:\ScoolProKaikei2021\SpKaikei2021'

new_case "backup of the 2021 installs"
for s in "" a b c; do
    put_file "$inst2021$s/dataSP2015" "kaikei$s.dat" "2021$s"
    put_file "$inst2020$s/dataSP2015" "old$s.dat" "2020$s"
done
put_file "$HOME/ScoolProKaikei/Spkaikei2020" stale.dat stale
run "$backup_exe"
expect_code $code 0
for s in "" a b c; do
    expect_file "$HOME/ScoolProKaikei/Spkaikei2020$s/kaikei$s.dat" "2021$s"
    [ ! -e "$HOME/ScoolProKaikei/Spkaikei2020$s/old$s.dat" ]; ok $? "2020 file backed up beside 2021"
done
[ ! -e "$HOME/ScoolProKaikei/Spkaikei2020/stale.dat" ]; ok $? "stale backup file left"

new_case "backup of the 2020 installs"
for s in "" a b c; do put_file "$inst2020$s/dataSP2015" "old$s.dat" "2020$s"; done
run "$backup_exe"
expect_code $code 0
for s in "" a b c; do expect_file "$HOME/ScoolProKaikei/Spkaikei2020$s/old$s.dat" "2020$s"; done

new_case "backup when only one install has a data folder"
put_file "$inst2021/dataSP2015" kaikei.dat 2021
run "$backup_exe"
expect_code $code 0
expect_file "$HOME/ScoolProKaikei/Spkaikei2020/kaikei.dat" 2021

new_case "backup when a copy fails keeps the earlier backup"
for s in "" a b c; do mkdir -p "$inst2021$s/dataSP2015"; done
put_file "$inst2021/dataSP2015" kaikei.dat 2021
# A socket can't be read, as a locked file can't on Windows.
perl -MIO::Socket::UNIX -e 'IO::Socket::UNIX->new(Local => $ARGV[0], Listen => 1) or die "$!\n"' "$inst2021/dataSP2015/locked.dat"
put_file "$HOME/ScoolProKaikei/Spkaikei2020" kaikei.dat earlier
run "$backup_exe"
expect_code $code 99
expect_file "$HOME/ScoolProKaikei/Spkaikei2020/kaikei.dat" earlier

new_case "nothing installed"
run "$backup_exe"
expect_code $code 0
[ ! -e "$HOME/ScoolProKaikei" ]; ok $? "backup folder made"
run "$restore_exe"
expect_code $code 0

new_case "installs with empty data folders"
for s in "" a b c; do mkdir -p "$inst2021$s/dataSP2015"; done
run "$backup_exe"
expect_code $code 0
run "$restore_exe"
expect_code $code 0

new_case "restore into the 2021 installs"
for s in "" a b c; do
    put_file "$HOME/ScoolProKaikei/Spkaikei2020$s" "kaikei$s.dat" "backup$s"
    mkdir -p "$inst2021$s/dataSP2015"
done
put_file "$inst2021/dataSP2015" kaikei.dat older
run "$restore_exe"
expect_code $code 0
for s in "" a b c; do expect_file "$inst2021$s/dataSP2015/kaikei$s.dat" "backup$s"; done

new_case "restore when a copy fails"
for s in "" a b c; do put_file "$HOME/ScoolProKaikei/Spkaikei2020$s" "kaikei$s.dat" "backup$s"; done
for s in "" a b; do mkdir -p "$inst2021$s/dataSP2015"; done
run "$restore_exe"
expect_code $code 99
[[ "$out" == *"コピー中にエラー。"* ]]; ok $? "no error printed: $out"

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
