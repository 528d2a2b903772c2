#!/usr/bin/env bash
# 生成全部程序集并运行测试（先启动测试所需的本机服务器）。
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
bash scripts/servers.sh
dotnet build Elledex.slnx
# 测试在东八区运行，本机时间与 UTC 不同
TZ=Asia/Shanghai dotnet test Elledex.slnx --no-build
