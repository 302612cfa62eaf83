#!/usr/bin/env python3
"""Finds the files of src/ that don't compile yet and writes them, each with its reason, into the
generated left-out group of src/Game.csproj (the group labelled "does not compile yet").

It compiles src/ again and again, each time leaving out the files that failed, until what is left
builds. Files left out by hand (the group labelled "by hand") stay out.
  leftout.py            rewrite the generated group
  leftout.py --report   only print the files that fail and why
  --slot NAME           build folder (BUILD_SLOT), so that it can run beside other builds
"""
import argparse, os, re, subprocess, sys

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
SRC = os.path.join(ROOT, "src")
GAME = os.path.join(SRC, "Game.csproj")
AUTO_LABEL = "does not compile yet"
ERR = re.compile(r"^(.*?)\((\d+),\d+\): error (CS\d+): (.*?)(?: \[[^\]]*\])?$")


def groups(text):
    """(by hand, generated) Compile Remove entries of Game.csproj as {file: reason}."""
    hand, auto = {}, {}
    for label, body in re.findall(r'<ItemGroup Label="([^"]*)">(.*?)</ItemGroup>', text, re.S):
        for f, reason in re.findall(r'<Compile Remove="([^"]+)" />(?:\s*<!-- (.*?) -->)?', body):
            (auto if label == AUTO_LABEL else hand)[f] = reason
    return hand, auto


def trial_project(slot, leftout):
    text = open(GAME, encoding="utf-8").read()
    refs = re.findall(r"<(?:PackageReference|ProjectReference|Reference) [^>]*/>", text)
    refs = [r.replace('Include="../', 'Include="' + ROOT + "/") for r in refs]
    removes = "".join('    <Compile Remove="%s" />\n' % os.path.join(SRC, f) for f in sorted(leftout))
    folder = os.path.join(ROOT, ".build", slot, "trial")
    os.makedirs(folder, exist_ok=True)
    path = os.path.join(folder, "Assembly-CSharp.csproj")
    with open(path, "w", encoding="utf-8") as f:
        f.write('<Project Sdk="Microsoft.NET.Sdk">\n  <PropertyGroup>\n'
                '    <EnableDefaultCompileItems>false</EnableDefaultCompileItems>\n  </PropertyGroup>\n'
                '  <ItemGroup>\n    ' + "\n    ".join(refs) + "\n"
                '    <Compile Include="%s/**/*.cs" Exclude="%s/bin/**;%s/obj/**" />\n%s  </ItemGroup>\n</Project>\n'
                % (SRC, SRC, SRC, removes))
    return path


def build(slot, project):
    env = dict(os.environ, BUILD_SLOT=slot)
    out = subprocess.run(["dotnet", "build", project, "-clp:ErrorsOnly;NoSummary", "-v:q", "-nologo"],
                         capture_output=True, text=True, env=env).stdout
    errors = {}
    for line in out.splitlines():
        m = ERR.match(line.strip())
        if not m:
            continue
        path, code, msg = os.path.realpath(m.group(1)), m.group(3), m.group(4)
        if not path.startswith(SRC + "/"):
            sys.exit("leftout: a project it depends on does not build:\n" + line)
        errors.setdefault(os.path.relpath(path, SRC), (int(m.group(2)), code, msg))
    if not errors and "error" in out and "Build succeeded" not in out:
        sys.exit("leftout: the build failed without a compile error:\n" + out[-3000:])
    return errors


def reason(err):
    line, code, msg = err
    m = re.search(r"name '([^']+)' (?:could not be found|does not exist)", msg) or \
        re.search(r"'([^']+)' does not exist in the namespace '([^']+)'", msg)
    if m:
        return "missing %s" % (m.group(1) if m.lastindex == 1 else m.group(2) + "." + m.group(1))
    m = re.search(r"'([^']+)' does not contain a definition for '([^']+)'", msg)
    if m:
        return "missing %s.%s" % (m.group(1), m.group(2))
    return "%s line %d: %s" % (code, line, msg[:120].replace("--", "-"))


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--report", action="store_true")
    ap.add_argument("--slot", default="leftout")
    a = ap.parse_args()
    text = open(GAME, encoding="utf-8").read()
    hand, _ = groups(text)
    leftout = {}
    while True:
        errors = build(a.slot, trial_project(a.slot, set(hand) | set(leftout)))
        if not errors:
            break
        for f, e in errors.items():
            leftout[f] = reason(e)
        print("leftout: %d files fail this round, %d left out" % (len(errors), len(leftout)), file=sys.stderr)
    for f in sorted(leftout):
        print("%s: %s" % (f, leftout[f]))
    print("%d files left out, %d by hand" % (len(leftout), len(hand)))
    if a.report:
        return
    body = "".join('    <Compile Remove="%s" /> <!-- %s -->\n' % (f, leftout[f]) for f in sorted(leftout))
    text = re.sub(r'(<ItemGroup Label="%s">\n).*?(  </ItemGroup>)' % AUTO_LABEL,
                  lambda m: m.group(1) + body + m.group(2), text, flags=re.S)
    open(GAME, "w", encoding="utf-8").write(text)


if __name__ == "__main__":
    main()
