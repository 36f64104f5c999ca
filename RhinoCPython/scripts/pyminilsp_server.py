"""
pyminilsp: the language server that the Python language starts in its engine and asks for
lint, completion and format over the pipe rhinocode_pyminilsp_<pid>.

A request is "VERB /path\\n<json>\\n\\n"; each answer is JSON, and the connection is closed after it.
The server ends with a DELETE or when its host process has ended.
    POST /diagnose      {script, paths}            -> [{filename, lineno, column, code, message}]
    POST /autocomplete  {script, position, paths}  -> [{name, full_name, module_name, complete,
                                                        description, docstring, type}]
    POST /format        {script}                   -> {changed}
    DELETE                                         ends the server
"""
import json
import os
import signal
import socket
import sys
import tempfile
import threading


def pipe_path(name):
    # Windows names the pipe itself; elsewhere .NET's pipe client connects to this socket file.
    if os.name == "nt":
        return r"\\.\pipe\%s" % name
    return os.path.join(tempfile.gettempdir(), "CoreFxPipe_" + name)


def diagnose(script, paths):
    import pycodestyle
    from pyflakes import api as flakes_api
    from pyflakes import reporter as flakes_reporter

    found = []

    class Flakes(flakes_reporter.Reporter):
        def __init__(self):
            pass

        def unexpectedError(self, filename, msg):
            found.append(dict(filename=filename, lineno=1, column=0, code="E999", message=str(msg)))

        def syntaxError(self, filename, msg, lineno, offset, text):
            found.append(dict(filename=filename, lineno=lineno or 1, column=offset or 0, code="E999", message=msg))

        def flake(self, message):
            found.append(dict(filename=message.filename, lineno=message.lineno, column=message.col,
                              code="F" + type(message).__name__, message=message.message % message.message_args))

    flakes_api.checkPath(script, Flakes())

    class Style(pycodestyle.BaseReport):
        def error(self, line_number, offset, text, check):
            code = super().error(line_number, offset, text, check)
            if code:
                found.append(dict(filename=self.filename, lineno=line_number, column=offset + 1,
                                  code=code, message=text[5:]))
            return code

    style = pycodestyle.StyleGuide(reporter=Style, max_line_length=120)
    style.check_files([script])
    return found


def autocomplete(script, position, paths):
    import jedi

    with open(script, encoding="utf-8") as f:
        source = f.read()
    before = source[:position]
    line = before.count("\n") + 1
    column = len(before) - (before.rfind("\n") + 1)
    project = jedi.Project(os.path.dirname(script), added_sys_path=[p for p in paths if p])
    completions = jedi.Script(source, path=script, project=project).complete(line, column)
    return [dict(name=c.name, full_name=c.full_name, module_name=c.module_name, complete=c.complete,
                 description=c.description, docstring=c.docstring(), type=c.type)
            for c in completions]


def format_script(script):
    import black

    changed = black.format_file_in_place(black.Path(script), fast=False, mode=black.Mode(),
                                         write_back=black.WriteBack.YES)
    return dict(changed=changed)


def answer(request):
    head, _, body = request.partition("\n")
    verb, _, path = head.strip().partition(" ")
    if verb == "DELETE":
        return None
    payload = json.loads(body.strip() or "{}")
    if verb == "POST" and path == "/diagnose":
        return diagnose(payload["script"], payload.get("paths", []))
    if verb == "POST" and path == "/autocomplete":
        return autocomplete(payload["script"], payload["position"], payload.get("paths", []))
    if verb == "POST" and path == "/format":
        return format_script(payload["script"])
    raise ValueError("unknown request: " + head.strip())


def host_alive(pid):
    try:
        os.kill(pid, 0)
        return True
    except OSError:
        return False


def serve(name, host_pid):
    path = pipe_path(name)
    if os.path.exists(path):
        os.remove(path)
    server = socket.socket(socket.AF_UNIX, socket.SOCK_STREAM)
    server.bind(path)
    server.listen(4)
    # ended from outside, it still removes its socket file
    for ending in ("SIGTERM", "SIGHUP"):
        if hasattr(signal, ending) and threading.current_thread() is threading.main_thread():
            signal.signal(getattr(signal, ending), lambda number, frame: sys.exit(0))
    # checks now and then that its host still runs, and ends with it
    server.settimeout(1)
    print("/DEBUG pyminilsp listening on " + path)
    try:
        while True:
            try:
                connection, _ = server.accept()
            except socket.timeout:
                if not host_alive(host_pid):
                    break
                continue
            connection.settimeout(None)
            with connection:
                data = b""
                while not data.endswith(b"\n\n"):
                    chunk = connection.recv(65536)
                    if not chunk:
                        break
                    data += chunk
                request = data.decode("utf-8")
                try:
                    result = answer(request)
                except Exception as error:
                    result = dict(error="%s: %s" % (type(error).__name__, error))
                    print("/DEBUG pyminilsp " + result["error"])
                if result is None and request.startswith("DELETE"):
                    connection.sendall(b"{}")
                    break
                connection.sendall(json.dumps(result).encode("utf-8"))
    finally:
        server.close()
        os.remove(path)
        print("/DEBUG pyminilsp stopped")


if __name__ in ("__pyminilsp__", "__main__"):
    # the engine may run this in a process of its own, beside its host's
    host = int(os.environ.get("RHINOCODE_HOST_PID", os.getpid()))
    serve("rhinocode_pyminilsp_%d" % host, host)
