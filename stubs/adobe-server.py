#!/usr/bin/env python3
"""Stand-in for Adobe's download server, ardownload.adobe.com: serves the files under www/ of the
folder that adobe-host lays out ($ADOBE_STAND_IN), with their length, over HTTPS on 127.0.0.1:443
under that folder's certificate for the host. Stop it with a signal."""
import functools, http.server, os, ssl

root = os.environ["ADOBE_STAND_IN"]
handler = functools.partial(http.server.SimpleHTTPRequestHandler, directory=os.path.join(root, "www"))
server = http.server.ThreadingHTTPServer(("127.0.0.1", 443), handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(os.path.join(root, "cert.pem"), os.path.join(root, "key.pem"))
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
