# Stand-in for get_pip.py of the Windows runtime archive that the Python language (RhinoCPython) deploys:
# pip comes with this machine's Python, so this only checks that it runs (the wheel names that the
# language passes are not needed) and exits with its exit code.
import subprocess
import sys

sys.exit(subprocess.call([sys.executable, "-m", "pip", "--version"]))
