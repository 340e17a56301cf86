#!/bin/sh
# Makes Resource.designer.cs from AndroidManifest.xml and Resources/ with Debian's aapt
# (apt-get install -y aapt android-framework-res), as a Xamarin build does: file names are
# lower-cased for aapt, and each constant keeps the spelling of its file or item name.
set -e
cd "$(dirname "$0")/.."
tmp=$(mktemp -d); trap 'rm -rf "$tmp"' EXIT
mkdir "$tmp/res" "$tmp/gen"
for f in Resources/*/*; do
  case "$f" in *.cs|*.sh) continue;; esac
  d=$(basename "$(dirname "$f")"); mkdir -p "$tmp/res/$d"
  cp "$f" "$tmp/res/$d/$(basename "$f" | tr 'A-Z' 'a-z')"
done
aapt package -f -m -J "$tmp/gen" -M AndroidManifest.xml -S "$tmp/res" \
  -I /usr/share/android-framework-res/framework-res.apk
python3 - "$tmp/gen" > Resources/Resource.designer.cs <<'PY'
import glob, os, re, sys
spell = {}  # lower-cased name -> the file's own spelling
for f in glob.glob('Resources/*/*'):
    n = os.path.splitext(os.path.basename(f))[0]
    spell[n.lower()] = n
print('// Made by Resources/make-resource-designer.sh from aapt\'s R.java; do not edit.')
print('namespace QuadeVio.Catalyst.Mobile.Droid\n{\n    public partial class Resource\n    {')
java = open(glob.glob(sys.argv[1] + '/**/R.java', recursive=True)[0]).read()
for cls, body in re.findall(r'public static final class (\w+) \{(.*?)\n    \}', java, re.S):
    print(f'        public partial class {cls.capitalize()}\n        {{')
    for name, val in re.findall(r'public static final int (\w+)=(0x[0-9a-f]+);', body):
        if cls in ('layout', 'drawable', 'raw', 'xml'): name = spell.get(name, name)
        print(f'            public const int {name} = {val};')
    print('        }')
print('    }\n}')
PY
