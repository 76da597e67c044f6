# Stands in for the Python standard library's site module, which the IronPython package doesn't ship.
import sys
from System.IO import Directory, Path

site_packages = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(__file__)), 'site-packages')
if Directory.Exists(site_packages) and site_packages not in sys.path:
	sys.path.append(site_packages)
