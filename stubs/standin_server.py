# Stand-in for the Teams incoming webhook and the Jira REST API (not the real services), on this machine only.
# Teams: any POST outside /rest/ is a webhook post; it is recorded and answered "1"; GET /teams lists what arrived.
# Jira: POST /rest/api/3/issue creates an issue with the next key of its project and answers {id, key, self};
# GET /rest/api/3/issue/{key} returns it. Usage: python3 standin_server.py [port]
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

posts, issues = [], {}
ISSUE = '/rest/api/3/issue'


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def read_body(self):
        if 'Content-Length' in self.headers:
            return self.rfile.read(int(self.headers['Content-Length']))
        data = b''  # chunked transfer encoding
        while size := int(self.rfile.readline(), 16):
            data += self.rfile.read(size)
            self.rfile.readline()
        self.rfile.readline()
        return data

    def do_POST(self):
        body = json.loads(self.read_body())
        if not self.path.startswith('/rest/'):
            posts.append({'path': self.path, 'card': body})
            return self.answer(200, 1)
        if self.path != ISSUE:
            return self.answer(404, {'errorMessages': ['Not found']})
        fields = body.get('fields', {})
        missing = [name for name in ('project', 'summary', 'issuetype', 'description') if not fields.get(name)]
        if missing:
            return self.answer(400, {'errors': {name: 'Field is required' for name in missing}})
        project = fields['project']['key']
        key = f'{project}-{sum(k.startswith(project + "-") for k in issues) + 1}'
        issue = {'id': str(10000 + len(issues)), 'key': key, 'self': f'http://{self.headers["Host"]}{ISSUE}/{key}'}
        issues[key] = dict(issue, fields=fields)
        self.answer(201, issue)

    def do_GET(self):
        if self.path == '/teams':
            return self.answer(200, posts)
        issue = issues.get(self.path.removeprefix(ISSUE + '/'))
        self.answer(200, issue) if issue else self.answer(404, {'errorMessages': ['Issue does not exist']})


ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 8085), Handler).serve_forever()
