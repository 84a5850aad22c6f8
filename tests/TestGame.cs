// 테스트 공통: 테스트마다 자기 설정 폴더(와 필요하면 데이터 폴더 사본)로 호스트 예제의 게임을 띄우고,
// 명령을 돌려 화면 글과 서비스 출력을 읽는다.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class TestGame : IDisposable
    {
        static readonly string Assets = FindAssets();

        readonly string root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        readonly TextWriter console = Console.Out;
        readonly StringWriter output = new StringWriter();
        public readonly Game Game;

        /// <summary>Starts a new install: empty preferences, the given locale; copyData gives the test its own Assets copy (the editor writes there).</summary>
        public TestGame(string locale = "en-US", bool copyData = false)
        {
            Directory.CreateDirectory(root);
            Host.PrefsFolder = Path.Combine(root, "prefs");
            Host.DataPath = Assets;
            if (copyData)
            {
                Host.DataPath = Path.Combine(root, "Assets");
                CopyDir(Assets, Host.DataPath);
            }
            Host.Locale = locale;
            Console.SetOut(output);
            Game = new Game(output);
            Game.Start();
        }

        /// <summary>Runs the lines and returns what they printed (echo, show, service lines).</summary>
        public string Run(params string[] lines)
        {
            int from = output.GetStringBuilder().Length;
            foreach (var line in lines) Game.Exec(line);
            return output.GetStringBuilder().ToString(from, output.GetStringBuilder().Length - from);
        }

        public string Show() => Game.Show();

        /// <summary>Everything printed since the start.</summary>
        public string Output => output.ToString();

        /// <summary>Set by a test whose path is meant to throw inside a script; otherwise any script exception fails the test.</summary>
        public bool ExpectErrors;

        public void Dispose()
        {
            Console.SetOut(console);
            var errors = Host.Errors.ToArray();
            Host.Reset();
            try { Directory.Delete(root, true); } catch (IOException) { }
            if (!ExpectErrors && errors.Length > 0) throw new AggregateException("script errors", errors);
        }

        // 이 파일이 있는 tests/ 옆의 Assets (빌드 출력이 어디에 있든)
        static string FindAssets([CallerFilePath] string here = "")
        {
            return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(here)), "Assets");
        }

        static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }
}
