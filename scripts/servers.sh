#!/usr/bin/env bash
# 启动作业所需的本机服务器（仅 127.0.0.1）。
set -euo pipefail
cd "$(dirname "$0")/.."
