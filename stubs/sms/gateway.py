# Stand-in for the SMS gateway that OpenApi.Net.LYSms sends to: the intranet SmsApi and the internet
# SmsProxy, which can't be had here. It serves 127.0.0.1 on a free port (printed as "port N"), takes
# the form posts of LYSms's routes, keeps the messages, and answers in JSON with the new message's Id,
# or with an "error" text and a 400 for a message it can't accept. GET <route>/<Id> gives one back.
import json
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

# (method, path): what the gateway does with the message.
ROUTES = {
    ("POST", "/Api/SmsApi/Messages/"): "created",
    ("PUT", "/Api/SmsApi/Messages/Send/"): "sent",
    ("POST", "/Api/SmsApi/Messages"): "scheduled",
    ("PUT", "/SmsProxy/SendSms"): "sent",
    ("POST", "/SmsProxy/SendSms"): "scheduled",
}
messages = []
lock = threading.Lock()


class Gateway(BaseHTTPRequestHandler):
    def answer(self, status, value):
        body = json.dumps(value, ensure_ascii=False).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def receive(self):
        state = ROUTES.get((self.command, self.path))
        if state is None:
            return self.answer(404, {"error": "no route %s %s" % (self.command, self.path)})
        length = int(self.headers.get("Content-Length") or 0)
        form = parse_qs(self.rfile.read(length).decode("utf-8"), keep_blank_values=True)
        message = {name: values[-1] for name, values in form.items()}
        for name in ("Phone", "Content"):
            if not message.get(name):
                return self.answer(400, {"error": "%s is required" % name})
        with lock:
            messages.append(message)
            message.update(Id=len(messages), State=state)
        # A new message answers its Id alone; a sent or scheduled one answers an object holding it.
        self.answer(200, message["Id"] if state == "created" else {"Id": message["Id"]})

    do_POST = do_PUT = receive

    def do_GET(self):
        number = self.path.rsplit("/", 1)[-1]
        with lock:
            if number.isdigit() and 0 < int(number) <= len(messages):
                return self.answer(200, messages[int(number) - 1])
        self.answer(404, {"error": "no message %s" % number})

    def log_message(self, *args):
        pass


server = ThreadingHTTPServer(("127.0.0.1", 0), Gateway)
print("port", server.server_address[1], flush=True)
server.serve_forever()
