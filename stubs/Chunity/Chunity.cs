// Stand-in for Chunity, which no registry serves: hands the ChucK code to Debian's chuck, which
// needs a running JACK server. A bridge shred in the same VM prints the globals' changes and
// takes array writes on standard input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public class ChuckSubInstance : MonoBehaviour
{
    static int count_;
    Process chuck_;
    string path_;
    /// Last printed values, such as "current_step" and "flag[2]"; the reader is another thread.
    readonly Dictionary<string, int> mirror_ = new();

    public void RunCode(string code)
    {
        string declarations = "", watches = "", writes = "";
        foreach (Match global in Regex.Matches(code, @"global int (\w+)(\[\])?"))
        {
            string n = global.Groups[1].Value;
            if (global.Groups[2].Success)
            {
                declarations += $"global int {n}[]; int {n}_last[{n}.cap()];\n";
                watches += $"for (0 => int i; i < {n}.cap(); i++) if ({n}[i] != {n}_last[i]) {{ {n}[i] => {n}_last[i]; chout <= \"{n}[\" <= i <= \"] \" <= {n}[i] <= IO.newline(); }}\n";
                writes += $"if (name == \"{n}\") value => {n}[index];\n";
            }
            else
            {
                declarations += $"global int {n}; int {n}_last;\n";
                watches += $"if ({n} != {n}_last) {{ {n} => {n}_last; chout <= \"{n} \" <= {n} <= IO.newline(); }}\n";
            }
        }
        string bridge = declarations + @"
// KBHit, not ConsoleInput, which takes one line each 20 ms or so.
KBHit keys;
StringTokenizer words;
"""" => string line;
fun void read() {
    while (true) {
        keys => now;
        while (keys.more()) {
            keys.getchar() => int c;
            if (c != 10) { "" "" => string s; s.setCharAt(0, c); s +=> line; }
            else {
                words.set(line); """" => line;
                words.next() => string name; Std.atoi(words.next()) => int index; Std.atoi(words.next()) => int value;
                " + writes + @"
            }
        }
    }
}
spork ~ read();
while (true) {
    " + watches + @"
    1::ms => now;
}
";
        // me.dir() finds the samples beside the code, as under Chunity.
        path_ = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", $"chuck-{Environment.ProcessId}-{Interlocked.Increment(ref count_)}");
        File.WriteAllText(path_ + ".ck", code);
        File.WriteAllText(path_ + "-bridge.ck", bridge);
        chuck_ = Process.Start(new ProcessStartInfo("chuck") { ArgumentList = { path_ + ".ck", path_ + "-bridge.ck" }, RedirectStandardInput = true, RedirectStandardOutput = true });
        // A thread of its own: the thread pool can be slow to start one, and steps would come late.
        new Thread(() =>
        {
            for (string line; (line = chuck_.StandardOutput.ReadLine()) != null;)
                if (line.Split(' ') is [string name, string number] && int.TryParse(number, out int value))
                    lock (mirror_) mirror_[name] = value;
        }) { IsBackground = true }.Start();
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => OnDestroy();
    }

    public void SetIntArrayValue(string name, uint index, int value) => chuck_.StandardInput.WriteLine($"{name} {index} {value}");

    /// A global's last printed value, 0 before chuck has printed one; "flag[2]" names an entry.
    public int GetInt(string name)
    {
        lock (mirror_) return mirror_.GetValueOrDefault(name);
    }

    void OnDestroy()
    {
        if (chuck_ != null && !chuck_.HasExited) chuck_.Kill();
        if (path_ != null) {
            File.Delete(path_ + ".ck");
            File.Delete(path_ + "-bridge.ck");
        }
    }
}

public class ChuckIntSyncer : MonoBehaviour
{
    ChuckSubInstance chuck_;
    string name_;

    public void SyncInt(ChuckSubInstance chuck, string name)
    {
        chuck_ = chuck;
        name_ = name;
    }

    public int GetCurrentValue() => chuck_ == null ? 0 : chuck_.GetInt(name_);
}

/// Only BoardManager's field names it.
public class ChuckEventListener : MonoBehaviour { }
