using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CoC_Bot;
using CoC_Bot.Internals;
using JetBrains.Annotations;
using Microsoft.Win32;
using Fiber = System.Fiber<int>;

internal static class BotRuntime
{
	public static readonly object BitmapLock = new object();
	private static bool _botActive;
	private static string _gamePath;

	internal static IntPtr RenderWindowHandle;
	internal static IntPtr MainWindowHandle;

	private static double _frameIntervalMs;

	private static Action<Process> _processAttached;
	private static Action<Process> _processExited;
	private static Action<Bitmap> _frameCaptured;

	private static ModuleManager _moduleManager;
	private static Process _botProcess;
	private static Thread _workerThread;
	private static int _clientWidth;
	private static int _clientHeight;
	private static int _bitmapWidth;
	private static int _bitmapHeight;
	private static bool _paused;

	private static readonly Process SelfProcess = Process.GetCurrentProcess();
	private static readonly TimedSet<int> SkipList = new TimedSet<int>();
	private static bool _mimicOriginalClient = true;
	[NotNull]
	internal static Bitmap FrameBitmap = new Bitmap(1, 1);
	private static DateTime _lastImageUpdate = DateTime.Now;
	internal static string DisplayName = StringResolver.ResolveString(1232081991);

	private static readonly List<Action> MainThreadActionQueue = new List<Action>();

	internal static Fiber ScriptFiber = null;
	internal static bool IsInitialized = false;
	static AutoResetDelay _errorRepeatDelay = new AutoResetDelay(30000, false);
	internal static Bitmap SourceBitmap = null;

	internal static void Start()
	{
		LoadGraphics();
		ReadGamePath();
		GameSetup();
		SetModuleManager(new ModuleManager());
		SetFrameRate(20);
		SetWorkerThread(new Thread(FrameLoop) {IsBackground = true});
		GetWorkerThread().Start();
	}

	public static ModuleManager GetModuleManager()
	{
		return _moduleManager;
	}

	private static void SetModuleManager(ModuleManager value)
	{
		_moduleManager = value;
	}

	public static Process GetBotProcess()
	{
		return _botProcess;
	}

	private static void SetBotProcess(Process value)
	{
		_botProcess = value;
	}

	public static bool HasBotProcess()
	{
		return GetBotProcess() != null;
	}

	public static bool IsBotActive()
	{
		return _botActive;
	}

	public static void SetBotActive(bool value)
	{
		if (_botActive != value)
		{
			_botActive = value;
			Logger.Info(StringResolver.ResolveString(1232081125) + (value ? StringResolver.ResolveString(1232081087) : StringResolver.ResolveString(1232081078)));
		}
	}

	public static Process GetCurrentProcess()
	{
		return SelfProcess;
	}

	internal static Thread GetWorkerThread()
	{
		return _workerThread;
	}

	private static void SetWorkerThread(Thread value)
	{
		_workerThread = value;
	}

	internal static int GetClientWidth()
	{
		return _clientWidth;
	}

	private static void SetClientWidth(int value)
	{
		_clientWidth = value;
	}

	internal static int GetClientHeight()
	{
		return _clientHeight;
	}

	private static void SetClientHeight(int value)
	{
		_clientHeight = value;
	}

	internal static int GetBitmapWidth()
	{
		return _bitmapWidth;
	}

	private static void SetBitmapWidth(int value)
	{
		_bitmapWidth = value;
	}

	internal static int GetBitmapHeight()
	{
		return _bitmapHeight;
	}

	private static void SetBitmapHeight(int value)
	{
		_bitmapHeight = value;
	}

	internal static bool IsPaused()
	{
		return _paused;
	}

	internal static void SetPaused(bool value)
	{
		_paused = value;
	}

	internal static TimeSpan GetTimeSinceCapture()
	{
		return DateTime.Now - _lastImageUpdate;
	}

	internal static double GetFrameRate()
	{
		return 1000d/_frameIntervalMs;
	}

	internal static void SetFrameRate(double value)
	{
		if (value > 0)
			_frameIntervalMs = 1000d/value;
	}

	public static void AddProcessAttached(Action<Process> eventHandler)
	{
		Action<Process> eventCopy = _processAttached;
		Action<Process> original;
		do
		{
			original = eventCopy;
			eventCopy = Interlocked.CompareExchange(ref _processAttached, (Action<Process>) Delegate.Combine(original, eventHandler), original);
		} while (eventCopy != original);
	}

	public static void RemoveProcessAttached(Action<Process> eventHandler)
	{
		Action<Process> eventCopy = _processAttached;
		Action<Process> original;
		do
		{
			original = eventCopy;
			eventCopy = Interlocked.CompareExchange(ref _processAttached, (Action<Process>) Delegate.Remove(original, eventHandler), original);
		} while (eventCopy != original);
	}

	public static void AddProcessExited(Action<Process> eventHandler)
	{
		Action<Process> eventCopy = _processExited;
		Action<Process> original;
		do
		{
			original = eventCopy;
			eventCopy = Interlocked.CompareExchange(ref _processExited, (Action<Process>) Delegate.Combine(original, eventHandler), original);
		} while (eventCopy != original);
	}

	public static void RemoveProcessExited(Action<Process> eventHandler)
	{
		Action<Process> eventCopy = _processExited;
		Action<Process> original;
		do
		{
			original = eventCopy;
			eventCopy = Interlocked.CompareExchange(ref _processExited, (Action<Process>) Delegate.Remove(original, eventHandler), original);
		} while (eventCopy != original);
	}

	public static void AddFrameCaptured(Action<Bitmap> eventHandler)
	{
		Action<Bitmap> eventCopy = _frameCaptured;
		Action<Bitmap> original;
		do
		{
			original = eventCopy;
			eventCopy = Interlocked.CompareExchange(ref _frameCaptured, (Action<Bitmap>) Delegate.Combine(original, eventHandler), original);
		} while (eventCopy != original);
	}

	public static void RemoveFrameCaptured(Action<Bitmap> eventHandler)
	{
		Action<Bitmap> eventCopy = _frameCaptured;
		Action<Bitmap> original;
		do
		{
			original = eventCopy;
			eventCopy = Interlocked.CompareExchange(ref _frameCaptured, (Action<Bitmap>) Delegate.Remove(original, eventHandler), original);
		} while (eventCopy != original);
	}

	internal static void AttachToForm([NotNull] Form parent)
	{
		Connection.GetInstance().Invoke(Connection.GetToken(), "eC'\\MQ'I]&", new object[] {parent});
	}

	internal static void ReleaseHost()
	{
		Connection.GetInstance().Invoke(Connection.GetToken(), "0^P-mQ'I]&", null);
	}

	#region Background Graphics

	[Conditional("DEBUG")]
	private static void LoadGraphics()
	{
		EncryptedResourceStore store = new EncryptedResourceStore(StringResolver.ResolveString(1232088614));

		int count = 0;

		string[] subPaths =
		{
			StringResolver.ResolveString(1232081013),
			StringResolver.ResolveString(1232080994),
			StringResolver.ResolveString(1232081001)
		};
		foreach (string subpath in subPaths)
		{
			if (Directory.Exists(subpath))
			{
				foreach (string path in Directory.EnumerateFiles(subpath))
				{
					if (Path.GetFileName(path) == StringResolver.ResolveString(1232080903))
						continue;
					string filePath = subpath + StringResolver.ResolveString(1232080951) + Path.GetFileName(path);
					if (filePath.EndsWith(StringResolver.ResolveString(1232093183)) || filePath.EndsWith(StringResolver.ResolveString(1232092269)))
					{
						store.Add(filePath, (Bitmap) Image.FromFile(filePath));
						count++;
					}
					else if (filePath.EndsWith(StringResolver.ResolveString(1232091634)))
					{
						string text = File.ReadAllText(filePath);
						store.Add(filePath, text);
						count++;
					}
					else
					{
						MessageBox.Show(string.Format(StringResolver.ResolveString(1232080959), filePath), StringResolver.ResolveString(1232081360));
					}
				}
			}
		}

		Logger.DebugDev(StringResolver.ResolveString(1232081348), count);
		store.Dispose();
	}

	#endregion

	private static void ReadGamePath()
	{
		try
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(StringResolver.ResolveString(1232081389)))
			{
				if (key == null)
					return;
				_gamePath = (string) key.GetValue(StringResolver.ResolveString(1232081283));
				_gamePath += StringResolver.ResolveString(1232081328);
			}
		}
		catch (Exception ex)
		{
			Core.OnFatalError(ex, StringResolver.ResolveString(1232081324));
		}
	}

	static void FrameLoop()
	{
		while (!Core.IsAuthenticated)
		{
			Thread.Sleep(5);
		}
		while (!IsInitialized)
			Thread.Sleep(5);

		Stopwatch sw = Stopwatch.StartNew();

		while (true)
		{
			FindGameProcess();
			if (GetBotProcess() != null && !SessionGuard.IsShuttingDown)
			{
				CaptureFrame();

				if (ScriptFiber != null)
				{
					if (!ScriptFiber.Run())
					{
						ScriptFiber = null;
					}
				}
				else if (!IsPaused())
				{
					GetModuleManager().RaiseHostCallback();
				}

				List<Action> actions = new List<Action>();
				lock (MainThreadActionQueue)
				{
					actions.AddRange(MainThreadActionQueue);
					MainThreadActionQueue.Clear();
				}

				foreach (Action action in actions)
				{
					try
					{
						action();
					}
					catch (Exception ex)
					{
						Logger.Exception(StringResolver.ResolveString(1232081267), ex);
					}
				}
			}

			double ms = _frameIntervalMs;
			ms -= (int) Math.Round(sw.Elapsed.TotalMilliseconds);

			if (ms < 0)
				ms = 0;
			Thread.Sleep((int) ms);
			sw.Restart();
		}
	}

	#region Game and Window Finder, Frame Fetcher

	private static void FindGameProcess()
	{
		if (GetBotProcess() != null && GetBotProcess().HasExited)
			DropProcess();

		if (GetBotProcess() == null)
		{
			IntPtr hwnd = User32.FindWindow(StringResolver.ResolveString(1232081249), null);

			if (hwnd != IntPtr.Zero)
			{
				if (_errorRepeatDelay.IsReady)
					Logger.Error(StringResolver.ResolveString(1232081162));
				return;
			}

			IEnumerable<Process> procs = Process.GetProcesses().Where(IsCandidateProcess);

			foreach (Process process in procs)
			{
				if ((process == null) || SkipList.Contains(process.Id))
				{
					if (!_mimicOriginalClient && _gamePath != null)
						HandleUnknownProcess();
					continue;
				}

				IntPtr hWnd;
				IntPtr child;

				if (WaitForProfile(process, out hWnd, out child))
					SetCoreFrame(process, hWnd, child);
				else
					SkipList.Add(process.Id, 3.0);
			}
		}

		if (GetBotProcess() == null)
		{
			lock (BitmapLock)
			{
				if ((FrameBitmap == null) || (FrameBitmap.Width != 1))
				{
					if (FrameBitmap != null)
						FrameBitmap.Dispose();
					FrameBitmap = new Bitmap(1, 1);
				}
			}
		}
	}

	private static bool IsCandidateProcess(Process p)
	{
		string processName = string.Empty;
		try
		{
			processName = p.ProcessName;
		}
		catch
		{
		}

		if (processName == StringResolver.ResolveString(1232081516))
			return true;
		if (processName.StartsWith(StringResolver.ResolveString(1232081434)))
			return true;

		return false;
	}

	internal static void HandleUnknownProcess()
	{
		Connection.GetInstance().Invoke(Connection.GetToken(), "$^6pDQ'I]&", null);
	}

	public static void KillGameProcesses()
	{
		try
		{
			Process[] procs = Process.GetProcessesByName(StringResolver.ResolveString(1232081794));
			foreach (Process process in procs)
			{
				MiscEx.KillSafe(process);
			}
		}
		catch (Exception)
		{
		}
	}

	static void ReloadApp()
	{
		Connection.GetInstance().Invoke(Connection.GetToken(), "$Ak+9Q'I]&", null);
	}

	static void PrepareAttach()
	{
		Connection.GetInstance().Invoke(Connection.GetToken(), "`OM8$Q'I]&", null);
	}

	static bool IsAppRunning()
	{
		return (bool) Connection.GetInstance().InvokeFunc(Connection.GetToken(), "", null);
	}

	public static void InvokeOnMainForm(Action<Form> act)
	{
		var form = Core.CoreForm;
		if ((form != null) && form.IsHandleCreated)
		{
			form.Invoke(new Action(() => act(form)));
		}
	}

	internal static void EnqueueAction(Action a)
	{
		lock (MainThreadActionQueue)
		{
			MainThreadActionQueue.Add(a);
		}
	}

	private static bool WaitForProfile(Process proc, out IntPtr hWnd, out IntPtr child)
	{
		hWnd = child = IntPtr.Zero;

		try
		{
			bool shortWait = DateTime.Now - proc.StartTime < TimeSpan.FromSeconds(5);

			if (shortWait || !proc.WaitForInputIdle(0))
				return false;
		}
		catch (Exception ex)
		{
			Logger.Warning(StringResolver.ResolveString(1232083196) + ex.Message);
			return false;
		}

		for (int i = 0; i < 3; i++)
		{
			try
			{
				proc.Refresh();
				hWnd = proc.MainWindowHandle;
				child = User32.FindWindowEx(hWnd, IntPtr.Zero, StringResolver.ResolveString(1232083088), StringResolver.ResolveString(1232083084));
			}
			catch (Exception)
			{
				Logger.Debug(StringResolver.ResolveString(1232083130));
				return false;
			}

			if (child == IntPtr.Zero)
			{
				var wind = User32.GetChildWindows(hWnd);
				foreach (IntPtr win in wind)
				{
					String winClassText = User32.GetWindowClassText(win);

					if (string.IsNullOrEmpty(winClassText) || winClassText.Contains(StringResolver.ResolveString(1232083070)))
						continue;

					if (User32.GetWindowClassText(win) == StringResolver.ResolveString(1232083088))
					{
						child = win;
						break;
					}
				}
			}

			if (child != IntPtr.Zero)
			{
				Logger.Debug(StringResolver.ResolveString(1232083040), child.ToInt32());
				return true;
			}

			Thread.Sleep(800);
		}

		hWnd = child = IntPtr.Zero;

		return false;
	}

	private static void SetCoreFrame(Process proc, IntPtr wnd, IntPtr handle)
	{
		Input.SetHandle(MainWindowHandle = wnd);
		RenderWindowHandle = handle;

		var rect = User32.GetClientRect(RenderWindowHandle);
		int width = rect.right - rect.left;
		int height = rect.bottom - rect.top;

		if (width < 100 || height < 100)
		{
			Logger.DebugDev(
				StringResolver.ResolveString(1232082944),
				proc.Id,
				rect.top,
				rect.left,
				rect.right,
				rect.bottom,
				RenderWindowHandle,
				MainWindowHandle);
			return;
		}

		PrepareAttach();
		if (proc.HasExited)
			return;
		ResetWatch();

		SetBotProcess(proc);
		Logger.Info(StringResolver.ResolveString(1232083334), proc.Id);

		Action<Process> copy = _processAttached;
		if (copy != null)
			copy(proc);
	}

	private static void DropProcess()
	{
		if (GetBotProcess() == null)
			return;

		lock (BitmapLock)
		{
			FrameBitmap.Dispose();
			FrameBitmap = new Bitmap(1, 1);
		}

		var copy = _processExited;
		if (copy != null)
			copy(GetBotProcess());

		SkipList.Add(GetBotProcess().Id, 10.0);
		SetBotProcess(null);
	}

	private static void ResetWatch()
	{
		var rect = User32.GetClientRect(RenderWindowHandle);
		SetClientWidth(rect.right - rect.left);
		SetClientHeight(rect.bottom - rect.top);

		double ratio = GetClientWidth()/(double) GetClientHeight();

		if (GetClientWidth() == 0 || GetClientHeight() == 0)
		{
			Logger.Error(StringResolver.ResolveString(1232083371), RenderWindowHandle.ToInt32(),
				GetClientWidth(),
				GetClientHeight());
			return;
		}
		lock (BitmapLock)
		{
			if (FrameBitmap != null)
				FrameBitmap.Dispose();
			FrameBitmap = new Bitmap((int) Math.Round(666*ratio), 666, PixelFormat.Format32bppRgb);
		}

		SetBitmapWidth(FrameBitmap.Width);
		SetBitmapHeight(FrameBitmap.Height);
	}

	#endregion

	internal static Bitmap GetFrameSnapshot()
	{
		while (GetTimeSinceCapture() > TimeSpan.FromSeconds(1) && SourceBitmap == null)
		{
			Logger.Debug(StringResolver.ResolveString(1232083226), GetTimeSinceCapture().TotalSeconds);
			CaptureFrame();
		}

		Bitmap clone;
		lock (BitmapLock)
		{
			clone = Helper.ExtractSubRect(FrameBitmap, new Rectangle(0, 0, FrameBitmap.Width, FrameBitmap.Height));
		}

		return clone;
	}

	internal static void CaptureFrame()
	{
		try
		{
			if (SourceBitmap != null)
			{
				lock (BitmapLock)
				{
					using (Graphics gfx = Graphics.FromImage(FrameBitmap))
					{
						gfx.DrawImage(SourceBitmap, 0, 0, SourceBitmap.Width, SourceBitmap.Height);
					}

					GameStateCheck.DetectGameState(FrameBitmap);
				}

				_lastImageUpdate = DateTime.Now;
			}
			else
			{
				lock (BitmapLock)
				{
					if (GetBotProcess() == null)
						ResetWatch();
					if (FrameBitmap.PixelFormat != PixelFormat.Format32bppRgb)
						ResetWatch();
				}

				Bitmap shot = ScreenGrabber.CaptureWindow(RenderWindowHandle, GetClientWidth(), GetClientHeight());
				_lastImageUpdate = DateTime.Now;
				if (shot == null)
				{
					Logger.Error(StringResolver.ResolveString(1232083648));
					return;
				}

				using (shot)
				lock (BitmapLock)
				{
					if (FrameBitmap.PixelFormat != PixelFormat.Format32bppRgb)
						WriteToLogFile(StringResolver.ResolveString(1232083602),
							FrameBitmap.PixelFormat, shot.PixelFormat);
					using (Graphics gfx = Graphics.FromImage(FrameBitmap))
					{
						gfx.InterpolationMode = InterpolationMode.NearestNeighbor;

						gfx.DrawImage(shot, 0, 0, FrameBitmap.Width, FrameBitmap.Height);
					}

					_lastImageUpdate = DateTime.Now;

					GameStateCheck.DetectGameState(FrameBitmap);
				}
			}

			GC.Collect(0, GCCollectionMode.Optimized);
		}
		catch (ExternalException)
		{
		}
		catch (Exception ex)
		{
			WriteToLogFile(
				StringResolver.ResolveString(1232083542), ex.Message,
				ex.StackTrace,
				FrameBitmap == null ? StringResolver.ResolveString(1232083472) : StringResolver.ResolveString(1232083577));
			WriteToLogFile(StringResolver.ResolveString(1232083464),
				FrameBitmap == null ? StringResolver.ResolveString(1232087595) : FrameBitmap.PixelFormat.ToString());
			Core.OnFatalError(ex, StringResolver.ResolveString(1232083518));
		}

		_lastImageUpdate = DateTime.Now;

		var copy = _frameCaptured;
		if (copy != null)
			copy(GetFrameSnapshot());
	}

	internal static void WriteToLogFile(String msg, params Object[] args)
	{
		using (StreamWriter DebugLog = File.AppendText(StringResolver.ResolveString(1232083911)))
		{
			DebugLog.WriteLine(msg, args);
		}
	}

	internal static Rectangle ScaleRectangle(RectangleF rec)
	{
		return Rectangle.FromLTRB((int) (rec.Left*GetBitmapWidth()),
			(int) (rec.Top*GetBitmapHeight()),
			(int) (rec.Right*GetBitmapWidth()),
			(int) (rec.Bottom*GetBitmapHeight()));
	}

	internal static Rectangle CreateScaledRectangle(double left, double top, double right, double bottom)
	{
		return Rectangle.FromLTRB((int) (GetBitmapWidth()*left),
			(int) (GetBitmapHeight()*top),
			(int) (GetBitmapWidth()*right),
			(int) (GetBitmapHeight()*bottom));
	}

	internal static Point ToClientPoint(Point point)
	{
		double xRate = point.X / (double) GetBitmapWidth();
		double yRate = point.Y / (double) GetBitmapHeight();
		xRate *= GetClientWidth();
		yRate *= GetClientHeight();
		point.X = (int) Math.Round(xRate);
		point.Y = (int) Math.Round(yRate);
		return point;
	}

	internal static Point ToBitmapPoint(double xRate, double yRate)
	{
		return new Point((int) (GetBitmapWidth()*xRate), (int) (GetBitmapHeight()*yRate));
	}

	internal static void WaitAndCapture(int delay)
	{
		if (delay == 0)
			delay = 50;
		if (GetTimeSinceCapture() > TimeSpan.FromMilliseconds(delay))
			CaptureFrame();
	}

	public static void HandleProcessClosed()
	{
		if (GetBotProcess() == null) return;
		int pid = GetBotProcess().Id;
		DropProcess();
		SkipList.Add(pid, 24*60*60);
		MessageBox.Show(
			StringResolver.ResolveString(1232083966),
			StringResolver.ResolveString(1232083834), MessageBoxButtons.OK, MessageBoxIcon.Hand);
		try
		{
			Process.Start(StringResolver.ResolveString(1232083732));
		}
		catch (Exception)
		{
		}

		Environment.Exit(0);
	}

	public static void StopBot()
	{
		try
		{
			GetModuleManager().Stop();
		}
		catch (Exception ex)
		{
			Logger.Exception(nameof(StopBot), ex);
		}
		finally
		{
			DropProcess();
		}
	}

	private static void GameSetup()
	{
		CoreInitializer.Initialize();
		DefinitionDB.Initialize();
		UnitData.Initialize();
		WallData.Initialize();
		BarracksData.Initialize();
		IsInitialized = true;
	}
}
