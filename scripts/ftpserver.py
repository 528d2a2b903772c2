"""本机 FTP 服务器（127.0.0.1:2121）：用户 myla 与 vitek2，各自的目录在给定根目录之下。"""
import os
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

root = sys.argv[1]
authorizer = DummyAuthorizer()
for user in ("myla", "vitek2"):
    authorizer.add_user(user, user, os.path.join(root, user), perm="elradfmw")
handler = FTPHandler
handler.authorizer = authorizer
FTPServer(("127.0.0.1", 2121), handler).serve_forever()
