#!/usr/bin/python3
"""Stand-in for an Xbox's FTP server (the Xbox is a device): Debian's python3-pyftpdlib serving
a folder as the Xbox's disk, on 127.0.0.1, with one user who may write. The folder gets the
drive folders C, E and F when they are missing. It knows no SITE BOOST, so the program sees an
Xbox without boost mode. Like the Xbox's, its file system does not rename onto a name that exists
(RNTO answers 550).

    /usr/bin/python3 stubs/xbox_ftp_server.py PORT USER PASSWORD FOLDER
"""
import errno
import os
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.filesystems import AbstractedFS
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class XboxFS(AbstractedFS):
    def rename(self, src, dst):
        if os.path.lexists(dst):
            raise OSError(errno.EEXIST, os.strerror(errno.EEXIST))
        AbstractedFS.rename(self, src, dst)


def main():
    port, user, password, folder = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
    for drive in ("C", "E", "F"):
        os.makedirs(os.path.join(folder, drive), exist_ok=True)
    authorizer = DummyAuthorizer()
    authorizer.add_user(user, password, folder, perm="elradfmwMT")
    handler = FTPHandler
    handler.authorizer = authorizer
    handler.abstracted_fs = XboxFS
    handler.use_gmt_times = False
    server = FTPServer(("127.0.0.1", port), handler)
    print("Xbox stand-in on 127.0.0.1:%d serving %s" % (port, folder), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
