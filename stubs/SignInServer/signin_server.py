#!/usr/bin/env python3
"""Stand-in for the sign-in server (the real one cannot be had).

A small HTTP service on 127.0.0.1 that Communication's LoginAssistant signs in at.
Accounts come from accounts.txt beside this file ("name password" lines).

Usage: python3 signin_server.py <port>

Protocol: POST /login with the form fields user and password (url-encoded).
The answer is plain text:
    OK <token>            right password; a new random token
    ERR PasswordError     wrong password
    ERR UserNotExist      unknown user
Each answer is also printed on stdout ("login <user> OK <token>" / "login <user> ERR <code>").
"""
import os
import secrets
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs

ACCOUNTS_FILE = os.path.join(os.path.dirname(os.path.abspath(__file__)), "accounts.txt")


def read_accounts():
    accounts = {}
    with open(ACCOUNTS_FILE, encoding="utf-8") as f:
        for line in f:
            parts = line.split()
            if len(parts) == 2 and not parts[0].startswith("#"):
                accounts[parts[0]] = parts[1]
    return accounts


class SignInHandler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.path.rstrip("/") != "/login":
            self.send_error(404)
            return
        length = int(self.headers.get("Content-Length") or 0)
        form = parse_qs(self.rfile.read(length).decode("utf-8"))
        user = form.get("user", [""])[0]
        password = form.get("password", [""])[0]
        accounts = read_accounts()
        if user not in accounts:
            answer = "ERR UserNotExist"
        elif accounts[user] != password:
            answer = "ERR PasswordError"
        else:
            answer = "OK " + secrets.token_hex(16)
        print("login %s %s" % (user, answer), flush=True)
        body = answer.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


def main():
    port = int(sys.argv[1])
    server = HTTPServer(("127.0.0.1", port), SignInHandler)
    print("listening on 127.0.0.1:%d" % port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
