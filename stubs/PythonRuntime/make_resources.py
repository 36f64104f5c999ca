# Builds the stand-in resources that the Python language (RhinoCPython) ships: the runtime archive (the
# launcher python.exe, a blank python39.dll, an empty python39.zip, get_pip.py), the wheels that its
# ModulePyPI attributes name (metadata and the package folder only: Debian's packages do the work),
# and the script zips. Usage: make_resources.py OUT_DIR LANGUAGE_SOURCE PYTHON_EXE SCRIPTS_DIR
import io
import os
import re
import sys
import zipfile

here = os.path.dirname(os.path.abspath(__file__))
out, language_source, python_exe, scripts = sys.argv[1:5]
os.makedirs(out, exist_ok=True)


def write_zip(name, files):
    with zipfile.ZipFile(os.path.join(out, name), "w", zipfile.ZIP_DEFLATED) as archive:
        for path, data in files.items():
            archive.writestr(path, data)


def folder_files(folder):
    return {
        name: open(os.path.join(folder, name), "rb").read()
        for name in sorted(os.listdir(folder))
        if name.endswith(".py")
    }


def wheel(file_name, package):
    name, version = file_name.split("-")[:2]
    tag = "-".join(file_name[: -len(".whl")].split("-")[2:])
    info = f"{name}-{version}.dist-info"
    files = {
        f"{package}/__init__.py": "",
        f"{info}/METADATA": f"Metadata-Version: 2.1\nName: {name}\nVersion: {version}\n",
        f"{info}/WHEEL": f"Wheel-Version: 1.0\nGenerator: make_resources\nRoot-Is-Purelib: true\nTag: {tag}\n",
    }
    files[f"{info}/RECORD"] = "".join(f"{path},,\n" for path in list(files) + [f"{info}/RECORD"])
    write_zip(file_name, files)


empty = io.BytesIO()
zipfile.ZipFile(empty, "w").close()
write_zip("python-3.9.10-embed-amd64.zip", {
    "python.exe": open(python_exe, "rb").read(),
    "python39.dll": b"",
    "python39.zip": empty.getvalue(),
    "get_pip.py": open(os.path.join(here, "get_pip.py"), "rb").read(),
})

# A module's first wheel holds its install folder; each other wheel, its distribution's.
source = open(language_source, encoding="utf-8").read()
for match in re.finditer(r'ModulePyPI\("([^"=]+)[^"]*",\s*(?:"([^"]+)",\s*)?new\[\]\s*\{([^}]*)\}', source):
    module, install, wheels = match.groups()
    for index, file_name in enumerate(re.findall(r'"([^"]+\.whl)"', wheels)):
        wheel(file_name, (install or module) if index == 0 else file_name.split("-")[0])

write_zip("site-rhinopython.zip", folder_files(os.path.join(here, "site-rhinopython")))
write_zip("site-interop.zip", {})
write_zip("scripts.zip", folder_files(scripts))
