#!/usr/bin/env bash
# Makes a working copy of the sample in DIR (default: sample/work): the design file OCL.dgn from the
# seed, the database EBD.db from the schema and the sample's rows (db/*.sql, in name order), and the
# settings file EBDSettings.xml pointing at both and at the sample's template folders.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir="${1:-$here/work}"
mkdir -p "$dir"
dir="$(cd "$dir" && pwd)"
cp "$here/Templates/seed.dgn" "$dir/OCL.dgn"
rm -f "$dir/EBD.db"
python3 - "$here" "$dir" <<'PY'
import glob, os, sqlite3, sys
here, target = sys.argv[1:3]
db = sqlite3.connect(os.path.join(target, "EBD.db"))
for script in [os.path.join(here, "..", "src", "DB", "schema.sql")] + sorted(glob.glob(os.path.join(here, "db", "*.sql"))):
    with open(script, encoding="utf-8") as f:
        db.executescript(f.read())
db.commit()
PY
cat > "$dir/EBDSettings.xml" <<XML
<?xml version="1.0" encoding="utf-8"?>
<EBDSettings>
  <DgnlibTempaltePath>$here/Templates</DgnlibTempaltePath>
  <AppDataTemplatesPath>$here/AppDataTemplates</AppDataTemplatesPath>
  <DatabasePath>EBD.db</DatabasePath>
  <SeedFilePath>$here/Templates/seed.dgn</SeedFilePath>
  <ActiveProjectCode>P01</ActiveProjectCode>
  <ActiveRailPointCode>S01</ActiveRailPointCode>
</EBDSettings>
XML
echo "$dir"
