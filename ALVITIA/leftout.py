#!/usr/bin/env python3
"""Regenerates ALVITIA/LeftOut.props: builds ALVITIA.csproj with nothing left out, leaves out every
file with an error, and repeats until the build is clean. Errors in files that must build (new
parts 009, GlobalUsings, stubs) stop it. Run from the checkout root: python3 ALVITIA/leftout.py [--keep]
--keep: start from the current LeftOut.props instead of from nothing."""
import os, re, subprocess, sys, collections
root = os.getcwd()
props = os.path.join(root, "ALVITIA", "LeftOut.props")
ERR = re.compile(r"^(.*?)\((\d+),(\d+)\): error (CS\d+): (.*?) \[")

def current():
    return {f: r for r, f in re.findall(r'<!-- (.*?) -->\s*\n\s*<Compile Remove="\.\./([^"]+)"', open(props).read())}

def write(left):
    lines = ["<Project>", "  <!-- Files that do not compile yet, each with its first error; this list only shrinks. -->", "  <ItemGroup>"]
    for f in sorted(left):
        reason = left[f].replace("--", "-").replace("<", "(").replace(">", ")")
        lines.append(f"    <!-- {reason} -->")
        lines.append(f'    <Compile Remove="../{f}" />')
    lines += ["  </ItemGroup>", "</Project>", ""]
    open(props, "w").write("\n".join(lines))

left = current() if "--keep" in sys.argv else {}
subprocess.run(["dotnet", "restore", "ALVITIA/ALVITIA.csproj", "-v", "q"], capture_output=True)
for it in range(60):
    write(left)
    res = subprocess.run(["dotnet", "build", "ALVITIA/ALVITIA.csproj", "--no-restore", "-v", "q", "-clp:NoSummary", "-nologo"],
                         capture_output=True, text=True)
    out = res.stdout
    errs = collections.OrderedDict()
    hard = []
    for line in out.splitlines():
        m = ERR.match(line.strip())
        if not m: continue
        path = os.path.relpath(os.path.abspath(m.group(1)), root)
        msg = f"{m.group(4)}: {m.group(5)}"
        if not re.match(r"^00[1-8]_", path):
            hard.append(f"{path}({m.group(2)}): {msg}")
            continue
        errs.setdefault(path, msg[:160])
    if hard:
        print("errors in files that must build:"); print("\n".join(sorted(set(hard))[:200])); write(left); sys.exit(1)
    if not errs and res.returncode != 0:
        print("build failed without compile errors:"); print(out[-3000:]); sys.exit(1)
    if not errs:
        print(f"clean after {it} rounds; {len(left)} files left out"); sys.exit(0)
    print(f"round {it}: {len(errs)} more files left out", flush=True)
    left.update(errs)
print("did not converge"); sys.exit(1)
