#!/usr/bin/env bash
# 启动程序：在运行目录 bin/app 中运行主程序替身，参数原样传给它。
set -euo pipefail
cd "$(dirname "$0")/../bin/app"
MONO_IOMAP=all exec mono MainApp.exe "$@"
