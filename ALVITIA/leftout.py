#!/usr/bin/env python3
"""Regenerates a project's LeftOut.props (ALVITIA/LeftOut.props unless a project is named): builds the
project with nothing left out, leaves out every file with an error, and repeats until the build is
clean. Errors in files that must build (ALVITIAStandard, GlobalUsings, stubs) stop it; the Android
head's own files (App.Android/) may be left out like the parts' files. Run from the checkout root: python3 ALVITIA/leftout.py [--keep] [App.Android/App.Android.csproj]
--keep: start from the current LeftOut.props instead of from nothing."""
import os, re, subprocess, sys, collections
root = os.getcwd()
args = [a for a in sys.argv[1:] if not a.startswith("--")]
project = os.path.abspath(args[0] if args else os.path.join("ALVITIA", "ALVITIA.csproj"))
props = os.path.join(os.path.dirname(project), "LeftOut.props")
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
subprocess.run(["dotnet", "restore", project, "-v", "q"], capture_output=True)
for it in range(60):
    write(left)
    res = subprocess.run(["dotnet", "build", project, "--no-restore", "-v", "q", "-clp:NoSummary", "-nologo"],
                         capture_output=True, text=True)
    out = res.stdout
    errs = collections.OrderedDict()
    hard = []
    for line in out.splitlines():
        m = ERR.match(line.strip())
        if not m or not line.strip().endswith(f"[{project}]"): continue
        path = os.path.relpath(os.path.abspath(m.group(1)), root)
        msg = f"{m.group(4)}: {m.group(5)}"
        if not re.match(r"^(ALVITIA(Framework|Expressions|Forms|Assets|Retail|Crypto|DatabaseQueries)/|App\.Android/)", path):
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
