// 호스트 예제의 본체: 씬을 등록해 게임을 시작하고, 한 줄 명령을 Unity 가 줄 입력으로 바꾸며,
// 화면에 보일 것을 글로 적는다. Program 과 테스트가 같은 코드를 쓴다.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Alpha;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public class Game
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Where echoed commands, show and call results go (services print to the console themselves).</summary>
        public TextWriter Out;

        Vector3 mouse = new Vector3(Scenes.ScreenWidth / 2f, Scenes.ScreenHeight / 2f, 0);

        public Game(TextWriter output = null)
        {
            Out = output ?? Console.Out;
        }

        /// <summary>
        /// Resets the engine stand-in, registers the scenes and prefabs and loads "loading", as a
        /// device starting the game. Settings (Host.DataPath, PrefsFolder, Locale) are read as they are.
        /// </summary>
        public void Start()
        {
            ResetStatics();
            Host.Reset();
            Screen.width = Scenes.ScreenWidth;
            Screen.height = Scenes.ScreenHeight;
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene("loading");
            Frame();
        }

        // 게임 클래스 정적 필드의 처음 값 (참조형은 새로 만들 타입)
        static Dictionary<FieldInfo, object> initialStatics;

        sealed class Fresh
        {
            public Type Type;
        }

        /// <summary>
        /// A new launch starts with fresh static state: the static fields of the game's own classes
        /// (popup registry, reminder events, GDPR / TERMS singletons...) go back to the values they
        /// had before the first start, as in a new process; reference values are made anew. The
        /// stand-ins clear theirs on Host.Reset.
        /// </summary>
        static void ResetStatics()
        {
            if (initialStatics == null)
            {
                initialStatics = new Dictionary<FieldInfo, object>();
                const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (var t in typeof(GameManager).Assembly.GetTypes())
                {
                    if (!Scenes.IsGameType(t) || t.ContainsGenericParameters || t.Name.Contains('<')) continue;
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (var f in t.GetFields(all))
                    {
                        if (f.IsLiteral || f.IsInitOnly) continue;
                        var v = f.GetValue(null);
                        initialStatics[f] = v == null || v is string || v.GetType().IsValueType ? v : new Fresh { Type = v.GetType() };
                    }
                }
                return;
            }
            foreach (var e in initialStatics)
                e.Key.SetValue(null, e.Value is Fresh fresh ? Activator.CreateInstance(fresh.Type, true) : e.Value);
        }

        /// <summary>Runs one command line; returns false once the game should end (quit or Application.Quit).</summary>
        public bool Exec(string line)
        {
            int hash = line.IndexOf('#');
            if (hash >= 0) line = line.Substring(0, hash);
            line = line.Trim();
            if (line.Length == 0) return !Host.QuitRequested;

            Out.WriteLine("> " + line);
            var a = Words(line);
            try
            {
                switch (a[0])
                {
                    case "wait": Host.Run(ParseFloat(a[1])); break;
                    case "show": Out.Write(Show()); break;
                    case "down": Mouse(a, true); break;
                    case "move": Mouse(a, true); break;
                    case "up": Mouse(a, false); break;
                    case "scroll": Scroll(ParseFloat(a[1]), ParseFloat(a[2])); break;
                    case "key":
                        if (a.Length < 2 || a[1] != "escape") throw new ArgumentException("key escape");
                        Input.PressKey(KeyCode.Escape);
                        Frame();
                        break;
                    case "call": Call(a[1], a.Skip(2).ToArray()); break;
                    case "set": Set(a[1], string.Join(" ", a.Skip(2))); break;
                    case "pointer": Pointer(a[1], a[2]); break;
                    case "pause": Host.Pause(true); break;
                    case "resume": Host.Pause(false); break;
                    case "restart": Start(); break;
                    case "quit": return false;
                    default: throw new ArgumentException("unknown command: " + a[0]);
                }
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Out.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
            return !Host.QuitRequested;
        }

        /// <summary>Runs every line of a script (a file's text or typed input) until quit.</summary>
        public void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!Exec(line)) break;
            }
        }

        // 빈칸으로 나누되 "..." 는 한 낱말
        static string[] Words(string line)
        {
            var words = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line)
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (any) words.Add(sb.ToString());
                    sb.Clear();
                    any = false;
                }
                else { sb.Append(ch); any = true; }
            }
            if (any) words.Add(sb.ToString());
            return words.ToArray();
        }

        static void Frame()
        {
            Host.Frame(Host.FrameStep);
        }

        static float ParseFloat(string s)
        {
            return float.Parse(s, NumberStyles.Float, Inv);
        }

        //-------------------------------------------------------------------------------------------
        // 입력
        //-------------------------------------------------------------------------------------------
        void Mouse(string[] a, bool held)
        {
            mouse = new Vector3(ParseFloat(a[1]), ParseFloat(a[2]), 0);
            int button = a.Length > 3 ? Array.IndexOf(new[] { "left", "right" }, a[3]) : 0;
            if (button < 0) throw new ArgumentException("button left|right");
            Input.SetMouse(mouse, held, button);
            Frame();
        }

        // 휠을 seconds 동안 돌린다: 프레임마다 "Mouse ScrollWheel" 이 amount
        static void Scroll(float amount, float seconds)
        {
            for (int i = (int)Math.Round(seconds / Host.FrameStep); i > 0; i--)
            {
                Input.SetScroll(amount);
                Frame();
            }
        }

        void Pointer(string kind, string target)
        {
            var obj = Target(target, null);
            var go = obj is Component c ? c.gameObject : obj as GameObject;
            if (go == null) throw new ArgumentException("no active " + target);
            var data = new PointerEventData { position = mouse };
            int n = 0;
            foreach (var h in go.GetComponents<MonoBehaviour>())
            {
                switch (kind)
                {
                    case "down": if (h is IPointerDownHandler d) { d.OnPointerDown(data); n++; } break;
                    case "up": if (h is IPointerUpHandler u) { u.OnPointerUp(data); n++; } break;
                    case "enter": if (h is IPointerEnterHandler e) { e.OnPointerEnter(data); n++; } break;
                    case "exit": if (h is IPointerExitHandler x) { x.OnPointerExit(data); n++; } break;
                    default: throw new ArgumentException("pointer down|up|enter|exit");
                }
            }
            if (n == 0) throw new ArgumentException(target + " has no pointer " + kind + " handler");
        }

        /// <summary>
        /// call Target.Method args: Target is a class name (static methods), a component type name
        /// with an optional [n] for the n-th active instance, or an active GameObject's name.
        /// </summary>
        void Call(string spec, string[] args)
        {
            int dot = spec.LastIndexOf('.');
            if (dot < 0) throw new ArgumentException("call <Target>.<Method> [args]");
            string target = spec.Substring(0, dot), name = spec.Substring(dot + 1);

            var type = FindType(StripIndex(target));
            object instance = null;
            MethodInfo method = null;
            if (type != null)
            {
                // 정적 메서드는 게임 자신의 클래스만: 스탠드인(지갑, 결제, PlayerPrefs)은 입력으로 닿지 않는다.
                // (Deliberate: typed commands never reach the wallet, billing or saved settings; a test grants
                // coins by its own call, PriveLio.Wallet.Gain.)
                if (Scenes.IsGameType(type)) method = Pick(type, name, args, BindingFlags.Static);
                if (method == null)
                {
                    instance = Target(target, null);
                    method = Pick(instance.GetType(), name, args, BindingFlags.Instance);
                }
            }
            else
            {
                var go = Target(target, null) as GameObject;
                foreach (var c in go.GetComponents<Component>())
                {
                    method = Pick(c.GetType(), name, args, BindingFlags.Instance);
                    if (method != null) { instance = c; break; }
                }
            }
            if (method == null) throw new ArgumentException("no method " + name + " taking " + args.Length + " argument(s) on " + target);

            var ps = method.GetParameters();
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
            var result = method.Invoke(instance, values);
            if (method.ReturnType != typeof(void)) Out.WriteLine("= " + Format(result));
        }

        static MethodInfo Pick(Type t, string name, string[] args, BindingFlags kind)
        {
            // Unity 가 버튼에 잇는 처리기처럼 public 메서드만
            var flags = kind | BindingFlags.Public | BindingFlags.FlattenHierarchy;
            foreach (var m in t.GetMethods(flags))
            {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                var ps = m.GetParameters();
                int required = ps.Count(p => !p.IsOptional);
                if (args.Length < required || args.Length > ps.Length) continue;
                bool ok = true;
                for (int i = 0; i < args.Length && ok; i++) ok = CanConvert(args[i], ps[i].ParameterType);
                if (ok) return m;
            }
            return null;
        }

        /// <summary>set Target.member value: sets a field or property as the user would (Toggle.isOn,
        /// Slider.value); setting an InputField's text ends the edit (onEndEdit).</summary>
        void Set(string spec, string value)
        {
            int dot = spec.LastIndexOf('.');
            string target = spec.Substring(0, dot), name = spec.Substring(dot + 1);
            var obj = Target(target, name);
            if (!(obj is Selectable)) throw new ArgumentException(target + " is not a control");
            var t = obj.GetType();
            var p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (p != null) p.SetValue(obj, Convert(value, p.PropertyType));
            else
            {
                var f = Scenes.FindField(t, name);
                f.SetValue(obj, Convert(value, f.FieldType));
            }
            if (obj is InputField input && name == "text") input.onEndEdit.Invoke(input.text);
        }

        static string StripIndex(string target)
        {
            int b = target.IndexOf('[');
            return b < 0 ? target : target.Substring(0, b);
        }

        /// <summary>
        /// Resolves Type[n] to the n-th active instance of that component type, or a name to the
        /// active GameObject of that name (its component carrying member, when given).
        /// </summary>
        static object Target(string target, string member)
        {
            string bare = StripIndex(target);
            int index = 0;
            if (bare != target) index = int.Parse(target.Substring(bare.Length + 1).TrimEnd(']'), Inv);

            var type = FindType(bare);
            if (type != null && typeof(Component).IsAssignableFrom(type))
            {
                var all = Instances(type);
                if (index >= all.Count) throw new ArgumentException("no active " + target);
                return all[index];
            }

            var go = FindActive(bare);
            if (go == null) throw new ArgumentException("no active " + target);
            if (member == null) return go;
            foreach (var c in go.GetComponents<Component>())
            {
                var t = c.GetType();
                if (t.GetProperty(member) != null || t.GetField(member) != null) return c;
            }
            throw new ArgumentException(target + " has no " + member);
        }

        /// <summary>Active instances of a component type, in the engine's order.</summary>
        public static List<Component> Instances(Type type)
        {
            return UnityEngine.Object.FindObjectsOfType(type).OfType<Component>().ToList();
        }

        static GameObject FindActive(string name)
        {
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
                if (t.name == name) return t.gameObject;
            return null;
        }

        static Type FindType(string name)
        {
            var asm = typeof(GameManager).Assembly;
            var t = asm.GetType(name);
            if (t != null) return t;
            foreach (var x in asm.GetTypes())
                if (x.Name == name && !x.IsNested) return x;
            return null;
        }

        static bool CanConvert(string s, Type t)
        {
            try { Convert(s, t); return true; }
            catch { return false; }
        }

        static object Convert(string s, Type t)
        {
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t == typeof(int)) return int.Parse(s, Inv);
            if (t == typeof(float)) return ParseFloat(s);
            if (t == typeof(double)) return double.Parse(s, Inv);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(GameObject))
                return FindActive(s) ?? throw new ArgumentException("no active " + s);
            if (typeof(Component).IsAssignableFrom(t))
            {
                var go = FindActive(s);
                var c = go != null ? go.GetComponent(t) : null;
                return c ?? throw new ArgumentException("no active " + t.Name + " named " + s);
            }
            throw new ArgumentException("cannot pass " + t.Name);
        }

        static string Format(object o)
        {
            if (o == null) return "null";
            if (o is float f) return f.ToString("0.###", Inv);
            if (o is UnityEngine.Object u) return u.name;
            return System.Convert.ToString(o, Inv);
        }

        //-------------------------------------------------------------------------------------------
        // show
        //-------------------------------------------------------------------------------------------

        /// <summary>What the screen shows: page, popups, texts, fills, switched-on marks, level widgets and the board.</summary>
        public string Show()
        {
            var sb = new StringBuilder();
            sb.AppendFormat(Inv, "scene {0}  time {1:0.00}", UnityEngine.SceneManagement.SceneManager.ActiveSceneName, Time.time);
            if (UnityEngine.SceneManagement.SceneManager.ActiveSceneName == "play")
            {
                var page = APPageManager.CurrentPage;
                sb.Append("  page ").Append(page != null ? page.name : "-");
                var pm = UnityEngine.Object.FindObjectOfType<APPopupManager>();
                var open = new List<string>();
                if (pm != null)
                    for (int i = 0; i < pm.transform.childCount; i++)
                        if (pm.transform.GetChild(i).gameObject.activeSelf) open.Add(pm.transform.GetChild(i).name);
                sb.Append("  popup ").Append(open.Count > 0 ? string.Join(",", open) : "-");
            }
            sb.AppendLine();
            // 동의 화면: 켜진 부분과 체크 칸의 스프라이트
            foreach (var screen in new[] { typeof(GDPR), typeof(TERMS) })
            {
                var c = UnityEngine.Object.FindObjectOfType(screen);
                if (c == null) continue;
                sb.Append("screen ").Append(screen.Name).Append(':');
                foreach (var f in screen.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v is GameObject g && g.activeSelf) sb.Append(' ').Append(f.Name);
                    if (v is Image[] imgs)
                        for (int i = 0; i < imgs.Length; i++)
                            sb.AppendFormat(" {0}{1}={2}", f.Name, i, imgs[i].sprite != null ? imgs[i].sprite.name : "-");
                }
                sb.AppendLine();
            }
            sb.AppendFormat(Inv, "coins {0}  dataset {1}", PriveLio.Wallet.GetItemCount("coin"), PlayerPrefs.GetString("DataSet", "-"));
            var gm = ActiveGameManager();
            if (gm != null) sb.AppendFormat("  state {0}  timeScale {1}", gm.State, Format(Time.timeScale));
            sb.AppendLine();

            // 보드와 편집 타일, 레벨 위젯의 글자는 아래에서 따로 적는다
            var skip = new List<Transform>();
            if (gm != null) skip.Add(Scenes.Field<Transform>(gm, "blockParent"));
            foreach (var w in Instances(typeof(LevelWidget))) skip.Add(w.transform);
            foreach (var e in Instances(typeof(EditTile))) skip.Add(e.transform);
            foreach (var e in Instances(typeof(LineTile))) skip.Add(e.transform);

            foreach (var t in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
                if (t.enabled && t.text.Length > 0 && !Under(t.transform, skip))
                    sb.AppendFormat("text {0}: {1}", PathName(t.transform), t.text.Replace("\n", "\\n")).AppendLine();
            foreach (var t in UnityEngine.Object.FindObjectsOfType<InputField>())
                if (!Under(t.transform, skip))
                    sb.AppendFormat("input {0}: {1}", PathName(t.transform), t.text).AppendLine();
            foreach (var img in Scenes.Fills)
                if (img != null && img.gameObject.activeInHierarchy)
                    sb.AppendFormat(Inv, "fill {0}: {1:0.00}", img.name, img.fillAmount).AppendLine();
            foreach (var img in UnityEngine.Object.FindObjectsOfType<Image>())
                if (img.fillAmount < 1 && !Scenes.Fills.Contains(img))
                    sb.AppendFormat(Inv, "fill {0}: {1:0.00}", img.name, img.fillAmount).AppendLine();

            var on = Scenes.Marks.Where(m => m != null && m.activeInHierarchy).Select(m => PathName(m.transform)).ToList();
            if (on.Count > 0) sb.Append("on: ").AppendLine(string.Join(" ", on));
            var clips = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToList();
            sb.Append("sound: ").AppendLine(clips.Count > 0 ? string.Join(" ", clips) : "-");

            ShowWidgets(sb);
            if (gm != null) ShowBoard(sb, gm);
            ShowEditor(sb);
            return sb.ToString();
        }

        static GameManager ActiveGameManager()
        {
            return UnityEngine.Object.FindObjectOfType<GameManager>();
        }

        static string PathName(Transform t)
        {
            return t.parent != null ? t.parent.name + "/" + t.name : t.name;
        }

        static bool Under(Transform t, List<Transform> roots)
        {
            for (; t != null; t = t.parent)
                if (roots.Contains(t)) return true;
            return false;
        }

        static void ShowWidgets(StringBuilder sb)
        {
            var widgets = Instances(typeof(LevelWidget));
            for (int i = 0; i < widgets.Count; i++)
            {
                var w = widgets[i];
                var data = Scenes.Field<Data.LevelData>(w, "levelData");
                var stars = Scenes.Field<GameObject[]>(w, "stars").Count(s => s.activeSelf);
                bool locked = Scenes.Field<GameObject>(w, "goLock").activeSelf;
                bool ruby = Scenes.Field<GameObject>(w, "ruby").activeSelf;
                sb.AppendFormat("LevelWidget[{0}] level {1}: {2}{3}{4}", i, data != null ? data.index + 1 : 0,
                    locked ? "locked" : "open", data != null && data.record != null && data.record.isClear ? ", cleared, stars " + stars : "",
                    ruby ? ", ruby " + data.reward : "").AppendLine();
            }
        }

        static void ShowBoard(StringBuilder sb, GameManager gm)
        {
            var rows = new SortedDictionary<int, List<CBlock>>();
            int hidden = 0;
            foreach (var b in gm.Blocks)
            {
                if (b == null || b.IsRemove || !b.gameObject.activeSelf || b.TT == TileType.NONE) continue;
                if (b.Height > 7) { hidden++; continue; }
                if (!rows.ContainsKey(b.Height)) rows[b.Height] = new List<CBlock>();
                rows[b.Height].Add(b);
            }
            foreach (var row in rows.Reverse())
            {
                sb.AppendFormat(Inv, "row {0,2}:", row.Key);
                foreach (var b in row.Value.OrderBy(b => b.X))
                    sb.AppendFormat(Inv, " {0}:{1}/{2}", b.X, b.TT, b.Life);
                sb.AppendLine();
            }
            if (hidden > 0) sb.AppendFormat("blocks above the board: {0}", hidden).AppendLine();
            int flying = gm.BallList.Count(b => b.IsMove);
            sb.AppendFormat(Inv, "balls {0}  flying {1}  guide dots {2}", gm.BallList.Count, flying, Instances(typeof(Guide)).Count).AppendLine();
        }

        static void ShowEditor(StringBuilder sb)
        {
            var editor = UnityEngine.Object.FindObjectOfType<EditorManager>();
            if (editor == null || editor.tileList.Count == 0) return;
            int rows = editor.tileList.Count / 11;
            sb.AppendFormat("edit board {0} rows, selected type {1}", rows, (TileType)EditPage.selectType).AppendLine();
            for (int y = rows - 1; y >= 0; y--)
            {
                var line = y < editor.lineList.Count ? Scenes.Field<InputField>(editor.lineList[y], "inputField").text : "";
                sb.AppendFormat(Inv, "edit {0,2} [{1}]:", y, line);
                for (int x = 0; x < 11; x++)
                {
                    var d = editor.tileList[y * 11 + x].tileData;
                    sb.AppendFormat(Inv, " {0}/{1}", d.type, d.life);
                }
                sb.AppendLine();
            }
        }
    }
}
