#!/usr/bin/env python3
"""Stand-in for the GarnoNix SMS gateway: takes POST /jsonrpc/sms on 127.0.0.1, also in proxy form
(POST http://any.host/jsonrpc/sms), appends each accepted SMS to the outbox file as a JSON line and
answers {"result": "OK;<id>"}, else {"result": "<reason>"}. Started with a proxy user and password,
it asks them as Basic proxy credentials (407).
Usage: gateway.py PORT API_KEY OUTBOX [PROXY_USER PROXY_PASSWORD]"""
import base64, itertools, json, re, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

port, api_key, outbox = int(sys.argv[1]), sys.argv[2], sys.argv[3]
proxy_auth = 'Basic ' + base64.b64encode(':'.join(sys.argv[4:6]).encode()).decode() if len(sys.argv) > 5 else None
ids = itertools.count(1)


def send_sms(request):
    params = request.get('params') or {}
    if request.get('method') != 'sms.send_sms':
        return 'Unknown method'
    if params.get('access_token') != api_key:
        return 'Invalid access token'
    if not re.fullmatch(r'\+\d+', params.get('to') or ''):
        return 'Invalid number'
    if not params.get('message'):
        return 'Empty message'
    with open(outbox, 'a', encoding='utf-8') as f:
        f.write(json.dumps({k: params.get(k) for k in ('to', 'unicode', 'message')}, ensure_ascii=False) + '\n')
    return 'OK;%d' % next(ids)


class Gateway(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if proxy_auth and self.headers.get('Proxy-Authorization') != proxy_auth:
            return self.answer(407, b'', ('Proxy-Authenticate', 'Basic realm="gateway"'))
        if urlsplit(self.path).path != '/jsonrpc/sms':
            return self.answer(404, b'')
        try:
            result = send_sms(json.loads(body))
        except (ValueError, AttributeError):
            result = 'Invalid request'
        self.answer(200, json.dumps({'result': result}).encode(), ('Content-Type', 'application/json'))

    def answer(self, status, data, *headers):
        self.send_response(status)
        for header in headers + (('Content-Length', str(len(data))),):
            self.send_header(*header)
        self.end_headers()
        self.wfile.write(data)


ThreadingHTTPServer(('127.0.0.1', port), Gateway).serve_forever()
