// 호스트 예제의 시작점: 설정을 읽고 게임을 시작한 뒤, 파일이나 표준 입력의 명령을 한 줄씩 돌린다.
using System;
using System.IO;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string script = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": Host.DataPath = args[++i]; break;
                    case "--prefs": Host.PrefsFolder = args[++i]; break;
                    case "--locale": Host.Locale = args[++i]; break;
                    case "-h":
                    case "--help":
                        Console.WriteLine("usage: Example [--data <Assets folder>] [--prefs <folder>] [--locale <e.g. ko-KR>] [script file]");
                        return 0;
                    default: script = args[i]; break;
                }
            }

            var game = new Game();
            game.Start();
            using (var input = script != null ? new StreamReader(script) : Console.In)
                game.Run(input);
            return 0;
        }
    }
}
