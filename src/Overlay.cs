/*
 * Draws the companion game over the whole virtual desktop and connects it to Windows. A 16 ms
 * timer drives Tick, which samples monitors, window platforms, typing activity and the cursor,
 * advances the game, and then repositions the input windows. The native handle is set up on
 * SourceInitialized (hotkeys, move/size event hook, bounds, input style) and torn down on Closed.
 * While the user drags any desktop window, a WindowMoveGate pauses platform and monitor sampling.
 * The overlay is click-through in companion and paused modes, so the pet and its items get clicks
 * only through their own small topmost InteractionWindows.
 */
namespace JaldeVik;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

/// <summary>
/// Transparent, click-through layer spanning the whole virtual desktop. It
/// renders the companion and hosts small topmost input windows for the pet
/// and each of its items.
/// </summary>
public sealed class Overlay : Window {
	/// <summary>
	/// Extended-style index and bits that RefreshInput ORs into or clears from the window's
	/// extended style. IsClickThrough reads the transparent bit back from the live window.
	/// </summary>
	private const int GwlExStyle = -20;
	private const int WsExTransparent = 0x20;
	private const int WsExToolWindow = 0x80;
	private const int WsExNoActivate = 0x08000000;
	/// <summary>
	/// Hook matches this message and then dispatches on the hotkey id carried in wParam.
	/// </summary>
	private const int WmHotkey = 0x0312;
	private const uint SwpNoSizeNoMoveNoActivate = 0x13;
	/// <summary>
	/// Event ids that the move/size WinEvent hook passes to OnWindowMoveSize to mark the start and
	/// end of a user dragging or resizing a window.
	/// </summary>
	private const uint EventSystemMoveSizeStart = 10;
	private const uint EventSystemMoveSizeEnd = 11;
	/// <summary>
	/// Ids given to RegisterHotKey and compared against wParam in Hook. Each id must stay distinct.
	/// </summary>
	private const int PauseHotkey = 1;
	private const int EscapeHotkey = 3;
	private const int VisibilityHotkey = 4;
	private const int DeveloperHotkey = 5;

	private readonly Game game;
	private readonly GameView view;
	/// <summary>
	/// Returns true when it has taken the released item. On false, the item is dropped back into
	/// the room with its throw velocity.
	/// </summary>
	private readonly Func<PetItem, Point, bool> storeInCabinet;
	/// <summary>
	/// Filters which monitors' work areas the pet may use. Every monitor still counts for the
	/// game's general work areas.
	/// </summary>
	private readonly Func<MonitorDescriptor, bool> monitorAllowed;
	/// <summary>
	/// Read on every tick, so a settings change takes effect without rebuilding the overlay.
	/// </summary>
	private readonly Func<bool> hideBehindMaximized;
	private readonly Action persist;
	private InteractionWindow? petInput;
	private CompanionQuestionWindow? questionWindow;
	/// <summary>
	/// Absolute times in stopwatch seconds. A sample runs once the current time reaches them, and
	/// setting one to 0 forces the sample on the next tick.
	/// </summary>
	private double nextPlatformSample;
	private double nextMonitorSample;
	private double nextForegroundRefresh;
	/// <summary>
	/// Stopwatch time of the previous tick. It is reset on Loaded so the first dt does not include
	/// startup time.
	/// </summary>
	private double last;
	private readonly DispatcherTimer timer;
	/// <summary>
	/// Zero before SourceInitialized and after Closed. Methods that call into Win32 check it first.
	/// </summary>
	private nint handle;
	private nint moveSizeHook;
	/// <summary>
	/// Holds the delegate passed to the native hook so it stays reachable while the hook is
	/// installed. It is cleared only after unhooking.
	/// </summary>
	private Native.WinEventProc? moveSizeCallback;
	private HwndSource? source;
	private bool escapeRegistered;
	/// <summary>
	/// Makes CloseCompletely run once even if it is called again.
	/// </summary>
	private bool closingCompletely;
	internal Action? DeveloperRequested;

	public bool Active { get; private set; }

	internal bool IsClickThrough => (Native.GetWindowLong(handle, GwlExStyle) & WsExTransparent) != 0;

	internal bool EscapeAvailable => escapeRegistered;

	public event Action? GameStateChanged;

	private readonly ActivityObserver activity = new();
	private readonly WindowMoveGate movingWindows = new();
	/// <summary>
	/// Keyed by item Id. SyncInteractions closes and removes any entry whose item is no longer in
	/// the room.
	/// </summary>
	private readonly Dictionary<string, InteractionWindow> itemInputs = new();
	/// <summary>
	/// Empty whenever hiding behind maximized windows is off, or while a window is being moved.
	/// </summary>
	private IReadOnlyList<Rect> maximizedRegions = Array.Empty<Rect>();
	private readonly Stopwatch watch = Stopwatch.StartNew();

	/// <summary>
	/// Empty when every checked hotkey registered. Otherwise it lists the labels that failed.
	/// </summary>
	public string HotkeyProblem { get; private set; } = "";

	internal Overlay(Game game, Func<PetItem, Point, bool> storeInCabinet, Func<MonitorDescriptor, bool> monitorAllowed, Func<bool> hideBehindMaximized, Action persist) {
		this.game = game;
		this.storeInCabinet = storeInCabinet;
		this.monitorAllowed = monitorAllowed;
		this.hideBehindMaximized = hideBehindMaximized;
		this.persist = persist;
		WindowStyle = WindowStyle.None;
		ResizeMode = ResizeMode.NoResize;
		AllowsTransparency = true;
		Background = Brushes.Transparent;
		Topmost = true;
		ShowInTaskbar = false;
		ShowActivated = false;
		// Screen coordinates are converted into game coordinates by subtracting Left and Top. For
		// example, with a monitor placed left of the primary, VirtualScreenLeft is -1920, so a
		// work area starting at screen x 0 starts at game x 1920.
		Left = SystemParameters.VirtualScreenLeft;
		Top = SystemParameters.VirtualScreenTop;
		Width = SystemParameters.VirtualScreenWidth;
		Height = SystemParameters.VirtualScreenHeight;
		// Stays hidden until ActivatePet.
		view = new GameView(game) { Visibility = Visibility.Hidden };
		RenderOptions.SetEdgeMode(view, EdgeMode.Unspecified);
		// Nearest-neighbor scaling keeps enlarged bitmaps blocky instead of blurred.
		RenderOptions.SetBitmapScalingMode(view, BitmapScalingMode.NearestNeighbor);
		RenderOptions.SetClearTypeHint(view, ClearTypeHint.Enabled);
		Content = view;
		Rect workArea = SystemParameters.WorkArea;
		// Until the handle exists, only the primary work area is known. Its bottom, converted to
		// overlay space, is passed as the third size argument.
		game.Resize(Width, Height, workArea.Bottom - Top);
		game.SetWorkAreas([new Rect(workArea.Left - Left, workArea.Top - Top, workArea.Width, workArea.Height)]);
		// Places the pet 70% of the way across the work area. The ground is then recomputed at
		// that point, because the ground height can vary with position.
		game.PetPosition = new Point(workArea.Left - Left + workArea.Width * 0.7, game.Ground - 32);
		game.Ground = game.GroundAt(game.PetPosition);
		// The HWND first exists at SourceInitialized, so hotkeys, hooks and style changes cannot
		// be applied earlier.
		SourceInitialized += (_, _) => AttachNativeWindow();
		// The overlay receives mouse input only when RefreshInput has cleared click-through. On
		// the result screens a click hits Back or Retry; in every other mode the held button means
		// firing.
		MouseLeftButtonDown += (_, e) => {
			if (game.Mode is Mode.Victory or Mode.Defeat) {
				Point point = e.GetPosition(view);
				if (view.BackButton.Contains(point)) {
					ReturnToCompanion();
					return;
				}
				if (view.RetryButton.Contains(point)) {
					BeginBattle();
					return;
				}
			} else {
				game.Firing = true;
			}
		};
		MouseLeftButtonUp += (_, _) => game.Firing = false;
		MouseRightButtonDown += (_, _) => game.Shield();
		KeyDown += (_, e) => {
			if (e.Key == Key.Escape) {
				ReturnToCompanion();
			}
			if (e.Key == Key.Space) {
				game.Shield();
			}
		};
		// Stops firing if focus moves away and the button-up never reaches this window.
		Deactivated += (_, _) => game.Firing = false;
		// Render priority with a 16 ms interval gives roughly 60 game updates a second.
		timer = new DispatcherTimer(DispatcherPriority.Render) { Interval = TimeSpan.FromMilliseconds(16) };
		timer.Tick += (_, _) => Tick();
		Loaded += (_, _) => {
			last = watch.Elapsed.TotalSeconds;
			timer.Start();
		};
		Closed += (_, _) => DetachNativeWindow();
	}

	private void AttachNativeWindow() {
		handle = new WindowInteropHelper(this).Handle;
		source = HwndSource.FromHwnd(handle);
		source.AddHook(Hook);
		List<string> failures = [];
		// Collects the label of each failed registration for HotkeyProblem.
		void Register(int id, uint modifiers, uint key, string label) {
			if (!Native.RegisterHotKey(handle, id, modifiers, key)) {
				failures.Add(label);
			}
		}
		// Test runs started with --smoke or --interaction-test skip the global hotkeys.
		if (!Environment.GetCommandLineArgs().Any(arg => arg is "--smoke" or "--interaction-test")) {
			// MOD_NOREPEAT | MOD_CONTROL | MOD_SHIFT + P
			Register(PauseHotkey, 0x4006, 0x50, "Ctrl+Shift+P");
			// MOD_NOREPEAT + F6
			Register(VisibilityHotkey, 0x4000, 0x75, "F6");
			// MOD_NOREPEAT | MOD_ALT | MOD_CONTROL | MOD_SHIFT + D
			Native.RegisterHotKey(handle, DeveloperHotkey, 0x4007, 0x44);
		}
		// For example, if both checked registrations fail, the text reads "Keys already in use:
		// Ctrl+Shift+P, F6".
		HotkeyProblem = failures.Count == 0 ? "" : "Keys already in use: " + string.Join(", ", failures);
		// The callback is stored in the field before hooking, so it is kept alive for the hook's
		// whole lifetime.
		moveSizeCallback = OnWindowMoveSize;
		moveSizeHook = Native.WatchWindowMoveSize(moveSizeCallback);
		// Forced because the constructor only knew the primary work area; now that the handle
		// exists, per-monitor areas can be read.
		RefreshDesktopBounds(true);
		RefreshInput();
	}

	private void DetachNativeWindow() {
		// The timer stops first so that no tick runs against input windows or a handle that is
		// being released below.
		timer.Stop();
		petInput?.Close();
		petInput = null;
		foreach (InteractionWindow input in itemInputs.Values.ToArray()) {
			input.Close();
		}
		itemInputs.Clear();
		questionWindow?.CloseCompletely();
		questionWindow = null;
		Native.UnregisterHotKey(handle, PauseHotkey);
		Native.UnregisterHotKey(handle, VisibilityHotkey);
		Native.UnregisterHotKey(handle, DeveloperHotkey);
		if (moveSizeHook != IntPtr.Zero) {
			Native.UnhookWinEvent(moveSizeHook);
		}
		moveSizeHook = IntPtr.Zero;
		moveSizeCallback = null;
		source?.RemoveHook(Hook);
		source = null;
		// With the handle zeroed, later calls to RefreshInput and RaiseOverlayWithoutActivation do
		// nothing.
		handle = IntPtr.Zero;
	}

	private void Tick() {
		double now = watch.Elapsed.TotalSeconds;
		// last is updated even while inactive, so resuming does not produce one huge dt covering
		// the whole hidden period.
		double dt = now - last;
		last = now;
		if (!Active) {
			return;
		}
		// When hiding behind maximized windows is off, topmost is re-asserted at most once per
		// second.
		if (ShouldKeepOverlayTopmost(hideBehindMaximized()) && now >= nextForegroundRefresh) {
			nextForegroundRefresh = now + 1;
			RaiseOverlayWithoutActivation();
		}
		// Monitor work areas are re-read every 2 s, but never while a window is being dragged.
		if (now >= nextMonitorSample && !movingWindows.Active) {
			nextMonitorSample = now + 2;
			RefreshMonitorAreas();
		}
		// Every input window is polled each tick for its drag state.
		petInput?.PollDrag();
		foreach (InteractionWindow input in itemInputs.Values.ToArray()) {
			input.PollDrag();
		}
		if (game.Mode == Mode.Companion && game.UsesPetBrain) {
			if (!movingWindows.Active) {
				activity.Sample(now, game.Pet.RecognizeActivity);
			}
			game.Pet.Typing = activity.Typing;
			game.Pet.Context = activity.Context;
			// About every 0.15 s the platform list is rebuilt from the current native windows. The
			// pet's support is then re-checked against it, and the maximized regions are
			// refreshed.
			if (now >= nextPlatformSample && !movingWindows.Active) {
				nextPlatformSample = now + 0.15;
				game.Room.Platforms.Clear();
				game.Room.Platforms.AddRange(Native.GetPlatforms(handle, this, movingWindows));
				game.Pet.SyncSupport(game);
				RefreshMaximizedRegions();
			}
		}
		RefreshDesktopBounds(false);
		// Snapshots taken before the update, used below to detect mode and status changes.
		Mode previousMode = game.Mode;
		string previousStatus = game.Pet.Status;
		Native.GetCursorPos(out Native.POINT cursor);
		// Converts the screen cursor position into overlay coordinates for the game update.
		Point pointer = PointFromScreen(new Point(cursor.X, cursor.Y));
		// VK_LBUTTON no longer held down.
		if ((Native.GetAsyncKeyState(1) & 0x8000) == 0) {
			game.Firing = false;
		}
		game.Update(dt, pointer);
		if (!movingWindows.Active) {
			SyncQuestion();
		}
		// A mode change can switch the overlay between click-through and interactive.
		if (previousMode != game.Mode) {
			RefreshInput();
		}
		if (previousMode != game.Mode || previousStatus != game.Pet.Status) {
			GameStateChanged?.Invoke();
		}
		if (!movingWindows.Active) {
			SyncInteractions();
		}
		view.InvalidateVisual();
	}

	/// <summary>
	/// The callback may arrive on any thread. Apply runs on the dispatcher thread either directly
	/// or through BeginInvoke, because it touches game and view state.
	/// </summary>
	private void OnWindowMoveSize(nint hook, uint eventType, nint hwnd, int objectId, int childId, uint threadId, uint eventTime) {
		if (hwnd == IntPtr.Zero) {
			return;
		}
		void Apply() {
			long id = hwnd.ToInt64();
			if (eventType == EventSystemMoveSizeStart) {
				// The gate reports whether this window's tracking changed. Nothing is done when
				// Begin or End returns false.
				if (!movingWindows.Begin(id)) {
					return;
				}
				// Removes the moving window as a platform and re-checks the pet's support, so the
				// pet does not keep standing on a window that is in motion. Hidden regions are
				// cleared for the same reason.
				game.Room.Platforms.RemoveAll(p => p.Id == id);
				game.Pet.SyncSupport(game);
				maximizedRegions = Array.Empty<Rect>();
				view.SetHiddenRegions(maximizedRegions);
				return;
			}
			if (eventType == EventSystemMoveSizeEnd && movingWindows.End(id)) {
				// Zeroing both times makes the next tick resample platforms and monitors
				// immediately at the window's final position.
				nextPlatformSample = 0;
				nextMonitorSample = 0;
			}
		}
		if (Dispatcher.CheckAccess()) {
			Apply();
			return;
		}
		Dispatcher.BeginInvoke(new Action(Apply));
	}

	internal bool MoveTrackingAvailable => moveSizeHook != IntPtr.Zero;

	private void RefreshDesktopBounds(bool force) {
		double left = SystemParameters.VirtualScreenLeft;
		double top = SystemParameters.VirtualScreenTop;
		double width = SystemParameters.VirtualScreenWidth;
		double height = SystemParameters.VirtualScreenHeight;
		// Differences under half a unit count as unchanged, so normal ticks return early and only
		// a real desktop change resizes the game.
		if (!force && Math.Abs(Left - left) < 0.5 && Math.Abs(Top - top) < 0.5 && Math.Abs(Width - width) < 0.5 && Math.Abs(Height - height) < 0.5) {
			return;
		}
		Left = left;
		Top = top;
		Width = width;
		Height = height;
		Rect workArea = SystemParameters.WorkArea;
		game.Resize(width, height, workArea.Bottom - top);
		// With a handle, every monitor's work area is read. Without one, only the primary work
		// area is used for both the game and the pet.
		if (handle != IntPtr.Zero) {
			RefreshMonitorAreas();
		} else {
			Rect area = new(workArea.Left - left, workArea.Top - top, workArea.Width, workArea.Height);
			game.SetWorkAreas([area]);
			game.SetPetWorkAreas([area]);
		}
		// Pulls the pet back inside the new bounds after a resize.
		game.PetPosition = game.ClampPetPoint(game.PetPosition, 45, 40, 32);
	}

	private void RefreshMonitorAreas() {
		List<MonitorDescriptor> monitors = Native.GetMonitors(this);
		// The game keeps every monitor's work area, but the pet gets only those whose monitor
		// passes monitorAllowed.
		game.SetWorkAreas(monitors.Select(m => m.WorkArea));
		game.SetPetWorkAreas(monitors.Where(m => monitorAllowed(m)).Select(m => m.WorkArea));
	}

	internal IReadOnlyList<MonitorDescriptor> ConnectedMonitors() => Native.GetMonitors(this);

	/// <summary>
	/// Re-applies monitor permissions immediately: work areas, pet support, and cleaner access are
	/// updated, and the input windows are moved.
	/// </summary>
	internal void ApplyMonitorAccess() {
		RefreshMonitorAreas();
		game.Pet.SyncSupport(game);
		game.Room.ApplyCleanerMonitorAccess(game);
		SyncInteractions();
		view.InvalidateVisual();
		GameStateChanged?.Invoke();
	}

	internal void ApplyMaximizedWindowVisibility() {
		// Zeroing both times forces a platform sample and a topmost check on the next tick, in
		// addition to the refresh done here.
		nextPlatformSample = nextForegroundRefresh = 0;
		RefreshMaximizedRegions();
		if (ShouldKeepOverlayTopmost(hideBehindMaximized())) {
			RaiseOverlayWithoutActivation();
		}
		SyncInteractions();
		view.InvalidateVisual();
		GameStateChanged?.Invoke();
	}

	internal static bool ShouldKeepOverlayTopmost(bool hideBehindMaximizedWindows) => !hideBehindMaximizedWindows;

	private void RaiseOverlayWithoutActivation() {
		if (handle != IntPtr.Zero) {
			// HWND_TOPMOST without moving, resizing or activating.
			Native.SetWindowPos(handle, new IntPtr(-1), 0, 0, 0, 0, SwpNoSizeNoMoveNoActivate);
		}
	}

	private void RefreshMaximizedRegions() {
		// When hiding is off, the list is empty, which removes every hidden region.
		IReadOnlyList<Rect> regions = hideBehindMaximized() ? Native.GetMaximizedRegions(handle, this) : Array.Empty<Rect>();
		// Compares the lists element by element in order. An unchanged list returns early so the
		// view is not reset on every sample.
		if (regions.Count == maximizedRegions.Count && !regions.Where((r, i) => i >= maximizedRegions.Count || r != maximizedRegions[i]).Any()) {
			return;
		}
		maximizedRegions = regions;
		view.SetHiddenRegions(regions);
		// The checked box spans 84 by 120 units, from 42 left of the pet and 80 above it; if it is
		// covered, the question bubble is hidden.
		if (questionWindow != null && RegionCovered(new Rect(game.PetPosition.X - 42, game.PetPosition.Y - 80, 84, 120))) {
			questionWindow.Hide();
		}
	}

	private bool RegionCovered(Rect bounds) => GameView.RegionCovered(bounds, maximizedRegions);

	public void BeginBattle() {
		ReturnToCompanion();
	}

	/// <summary>
	/// Active is set before ReturnToCompanion, so that its RefreshInput and SyncInteractions
	/// already treat the pet as shown.
	/// </summary>
	public void ActivatePet() {
		Active = true;
		view.Visibility = Visibility.Visible;
		ReturnToCompanion();
		game.Room.Greet(game);
		if (ShouldStartIntroduction(game.Conversation, game.Pet.Memory)) {
			game.Conversation.AskNow(game);
		}
		RefreshMaximizedRegions();
	}

	/// <summary>
	/// An introduction starts only when conversation is enabled, no human name is stored, the Name
	/// question was not declined, and no question is already waiting.
	/// </summary>
	internal static bool ShouldStartIntroduction(CompanionConversation conversation, PetMemory memory) =>
		conversation.Enabled &&
		string.IsNullOrWhiteSpace(memory.HumanName) &&
		!memory.DeclinedQuestions.Contains("Name") &&
		!conversation.Waiting(memory);

	/// <summary>
	/// The game returns to companion mode before Active is cleared. RefreshInput then makes the
	/// overlay click-through, and SyncInteractions suspends every input window because Active is
	/// false.
	/// </summary>
	public void DeactivatePet() {
		game.Companion();
		Active = false;
		view.Visibility = Visibility.Hidden;
		questionWindow?.Hide();
		Audio.Stop();
		RefreshInput();
		GameStateChanged?.Invoke();
	}

	/// <summary>
	/// The input windows are only suspended here. They are closed later by DetachNativeWindow when
	/// the Closed event fires.
	/// </summary>
	public void CloseCompletely() {
		if (closingCompletely) {
			return;
		}
		closingCompletely = true;
		Active = false;
		game.Firing = false;
		timer.Stop();
		Audio.Stop();
		petInput?.Suspend();
		foreach (InteractionWindow input in itemInputs.Values.ToArray()) {
			input.Suspend();
		}
		if (IsVisible) {
			Close();
		}
	}

	public void ToggleBattle() {
		ReturnToCompanion();
	}

	public void ReturnToCompanion() {
		game.Companion();
		RefreshInput();
		GameStateChanged?.Invoke();
	}

	/// <summary>
	/// Ignored while the pet is hidden. When unpausing lands in combat, the overlay is activated so
	/// it can take keyboard input.
	/// </summary>
	public void TogglePause() {
		if (!Active) {
			return;
		}
		game.Pause();
		RefreshInput();
		if (game.IsCombat) {
			Activate();
		}
		GameStateChanged?.Invoke();
	}

	public void RefreshInput() {
		if (handle == IntPtr.Zero) {
			return;
		}
		// Companion and paused modes, and any inactive state, let clicks fall through to the
		// desktop. Only the other game modes capture the mouse.
		bool passThrough = !Active || game.Mode is Mode.Companion or Mode.Paused;
		int style = Native.GetWindowLong(handle, GwlExStyle);
		// The tool-window bit is always kept set, which keeps the overlay out of the taskbar and
		// Alt+Tab.
		style |= WsExToolWindow;
		// Transparent and no-activate are set or cleared together, so an interactive overlay can
		// also take focus.
		style = passThrough ? style | WsExTransparent | WsExNoActivate : style & ~WsExTransparent & ~WsExNoActivate;
		Native.SetWindowLong(handle, GwlExStyle, style);
		Cursor = Active && game.IsCombat ? Cursors.None : Cursors.Arrow;
		if (escapeRegistered) {
			Native.UnregisterHotKey(handle, EscapeHotkey);
			escapeRegistered = false;
		}
		SyncInteractions();
	}

	/// <summary>
	/// Builds a context menu with one entry per worn item. Each choice takes the item off, saves
	/// the state, and re-syncs the input windows.
	/// </summary>
	private void ShowOutfitMenu() {
		PetItem[] worn = game.Room.Items.Where(RoyalWear.Worn).ToArray();
		if (worn.Length == 0) {
			return;
		}
		ContextMenu menu = new();
		foreach (PetItem item in worn) {
			MenuItem entry = new() { Header = "Take off " + PetItem.Name(item.Kind).ToLowerInvariant() };
			entry.Click += (_, _) => {
				RoyalWear.TakeOff(game, item, true);
				persist();
				SyncInteractions();
			};
			menu.Items.Add(entry);
		}
		menu.IsOpen = true;
	}

	private void SyncInteractions() {
		// A hedgehog's box scales with PixelAssets.UserScale; other kinds use a fixed 82 by 75
		// box. For example, with scale 2 and the pet at (500, 300), the box starts at (438, 228)
		// and is 126 by 108.
		Rect PetBounds() {
			bool hedgehog = game.Pet.Kind == CompanionKind.Hedgehog;
			double scale = hedgehog ? PixelAssets.UserScale : 1;
			if (!hedgehog) {
				return new Rect(game.PetPosition.X - 39, game.PetPosition.Y - 37, 82, 75);
			}
			return new Rect(game.PetPosition.X - 31 * scale, game.PetPosition.Y + 32 - 52 * scale, 63 * scale, 54 * scale);
		}
		// Outside an active companion mode driven by the pet brain, every input window is
		// suspended but kept for later reuse.
		if (!(Active && game.UsesPetBrain && game.Mode == Mode.Companion)) {
			petInput?.Suspend();
			foreach (InteractionWindow input in itemInputs.Values) {
				input.Suspend();
			}
			return;
		}
		// Created once. The offset and toss locals are captured by the handlers and persist across
		// drags.
		if (petInput == null) {
			Vector offset = default;
			Vector toss = default;
			Point lastPointer = default;
			double lastDragTime = 0;
			petInput = new InteractionWindow(this, "Click to pet · drag to carry · release a quick motion to toss safely",
				() => game.Pet.Pet(game),
				p => {
					offset = game.PetPosition - p;
					lastPointer = p;
					lastDragTime = game.Time;
					toss = default;
					game.Pet.PickUp(game);
				},
				p => {
					// Elapsed time has a floor of 0.016 s, which avoids dividing by zero and
					// limits spikes when two moves come in the same frame.
					double elapsed = Math.Max(0.016, game.Time - lastDragTime);
					Vector velocity = (p - lastPointer) / elapsed;
					// Exponential smoothing: each move keeps 55% of the previous toss and adds 45%
					// of the new velocity.
					toss = toss * 0.55 + velocity * 0.45;
					lastPointer = p;
					lastDragTime = game.Time;
					game.Pet.DragTo(game, p + offset);
				},
				() => {
					// Throw strength falls linearly to zero 0.22 s after the last move. A release
					// 0.11 s after the last move throws at half the smoothed velocity.
					double freshness = Math.Clamp(1 - (game.Time - lastDragTime) / 0.22, 0, 1);
					game.Pet.Drop(game, toss * freshness);
				},
				null);
			petInput.MouseRightButtonUp += (_, e) => {
				ShowOutfitMenu();
				e.Handled = true;
			};
		}
		Rect petBounds = PetBounds();
		if (petInput.ToolTip is ToolTip tip) {
			tip.Content = game.Room.Items.Any(RoyalWear.Worn)
				? "Click to pet · drag to carry · right-click to take off her dress or crown"
				: "Click to pet · drag to carry · release a quick motion to toss safely";
		}
		// While a teddy is worn, the pet's window keeps only the half of the box on the side it
		// faces. The other half is left for the teddy's own window.
		if (game.Pet.WornTeddy != null) {
			double half = petBounds.Width / 2;
			petBounds = new Rect(game.FacingRight ? game.PetPosition.X : petBounds.Left, petBounds.Top, half, petBounds.Height);
		}
		// During a spin dash or together action, the pet and all items are unclickable.
		if (game.Pet.SpinDashActive || game.Pet.TogetherActive) {
			petInput.Suspend();
			foreach (InteractionWindow input in itemInputs.Values) {
				input.Suspend();
			}
			return;
		}
		if (game.Pet.Burrowing || RegionCovered(petBounds)) {
			petInput.Suspend();
		} else {
			petInput.Place(petBounds);
		}
		// Keys are copied first, because removing entries from the dictionary while enumerating it
		// would throw.
		foreach (string id in itemInputs.Keys.Where(id => !game.Room.Items.Any(i => i.Id == id)).ToArray()) {
			itemInputs[id].Close();
			itemInputs.Remove(id);
		}
		foreach (PetItem item in game.Room.Items) {
			// Worn royal items have no window of their own. They are removed through the pet's
			// right-click menu instead.
			if (RoyalWear.Worn(item)) {
				if (itemInputs.TryGetValue(item.Id, out InteractionWindow? wornInput)) {
					wornInput.Suspend();
				}
				continue;
			}
			// Items are kept 55 px from the side edges and between 80 px from the top and 8 px
			// above the bottom, or their own floor where it lies lower; a missing or non-finite
			// height falls back to the ground.
			if (item.Kind is not (ItemKind.Roomba or ItemKind.RoombaDock)) {
				item.X = Math.Clamp(item.X, 55, game.Width - 55);
				if (!item.Y.HasValue) {
					item.Y = game.GroundAt(new Point(item.X, game.PetPosition.Y));
				}
				if (item.Y.HasValue) {
					item.Y = double.IsFinite(item.Y.Value) ? Math.Clamp(item.Y.Value, 80, Math.Max(game.Height - 8, game.GroundAt(new Point(item.X, item.Y.Value)))) : game.Ground;
				}
			}
			// The dock's window is removed on every sync, so the dock is never clickable.
			if (item.Kind == ItemKind.RoombaDock) {
				if (itemInputs.Remove(item.Id, out InteractionWindow? dockInput)) {
					dockInput.Close();
				}
				continue;
			}
			// Each item's handlers close over their own drag state and shake detector, created
			// here once per item.
			if (!itemInputs.TryGetValue(item.Id, out InteractionWindow? input)) {
				Vector offset = default;
				Vector releaseVelocity = default;
				Point lastPointer = default;
				double lastMoveTime = 0;
				bool hasTrackedPointer = false;
				ShakeGesture shake = new();
				string hint = item.Kind switch {
					ItemKind.Jingle => "Jingly toy · shake back and forth or click to ring",
					ItemKind.Poop => "Little solid mess · remove the trash lid, then drag this into the open bin",
					ItemKind.Puddle => "Little wet mess · clean this by dragging the sponge across it",
					ItemKind.TrashLid => "Trash bin lid · drag anywhere on this generous grab area to open, drop back on to close",
					ItemKind.TrashBin => "Trash bin · remove lid before cleanup · right-click to put away only when closed",
					ItemKind.Mop => item.Variant > 0 ? "Used sponge · still ready for wet messes; drag it across a spill" : "Cleaning sponge · for wet messes; drag it across a spill",
					ItemKind.AutoFeeder => "Timed kibble feeder · drag a kibble scoop onto it to stock it",
					ItemKind.Fountain => "Pet water fountain · endless moving water · click to invite Hazel for a drink",
					ItemKind.Roomba => "Tiny auto cleaner · makes one perimeter lap, then docks until a mess appears",
					ItemKind.Keepsake => "Keepsake gift: " + item.Label + " · click once to save it in the Friendship Journal (+3 bond). The parcel disappears after it is stored.",
					ItemKind.Water or ItemKind.Coffee => PetItem.Name(item.Kind) + " · click for a sip, drag to move, right-click to put away",
					_ => PetItem.Name(item.Kind) + " · click to use, drag to move",
				};
				input = new InteractionWindow(this, hint,
					() => {
						Friendship.Tutorial(game.Pet.Memory, item.Kind);
						if (item == game.Pet.WornTeddy) {
							game.Pet.RemoveBackpack(game);
							return;
						}
						game.Room.Use(item, game);
					},
					p => {
						if (item == game.Pet.WornTeddy) {
							game.Pet.RemoveBackpack(game);
						}
						game.Room.BeginDrag(item, game, p);
						// Stores the offset from the pointer to the item's floor point, so the
						// item moves without jumping to the cursor.
						offset = new Point(item.X, item.Floor(game.Ground)) - p;
						shake.Start(p.X, game.Time);
						lastPointer = p;
						lastMoveTime = game.Time;
						hasTrackedPointer = true;
						releaseVelocity = default;
					},
					p => {
						// Uses a 0.008 s floor and weights the newest velocity at 75%, so item
						// throws follow recent motion more closely than the pet's toss does.
						double elapsed = Math.Max(0.008, game.Time - lastMoveTime);
						Vector velocity = (p - lastPointer) / elapsed;
						releaseVelocity = releaseVelocity * 0.25 + velocity * 0.75;
						lastPointer = p;
						lastMoveTime = game.Time;
						// Drag positions are clamped to the same bounds used above: 55 from the
						// sides, and between 80 from the top and 8 above the bottom.
						game.Room.MoveDragged(item, Math.Clamp(p.X + offset.X, 55, game.Width - 55), Math.Clamp(p.Y + offset.Y, 80, game.Height - 8), velocity, game.Time, p, game);
						if (item.Kind == ItemKind.Jingle && shake.Move(p.X, game.Time)) {
							game.Room.Shake(item, game);
						}
					},
					() => {
						// Momentum decays to zero 0.35 s after the last move. If no move was
						// tracked, the release point is read from the live cursor instead.
						double freshness = Math.Clamp(1 - (game.Time - lastMoveTime) / 0.35, 0, 1);
						Point releasePoint = lastPointer;
						if (!hasTrackedPointer && Native.GetCursorPos(out Native.POINT cursor)) {
							releasePoint = PointFromScreen(new Point(cursor.X, cursor.Y));
						}
						if (!storeInCabinet(item, releasePoint)) {
							game.Room.Drop(item, game, releaseVelocity * freshness);
						}
					},
					PetRoom.CanPutAway(item) ? () => game.Room.TryPutAway(item, game) : null);
				itemInputs[item.Id] = input;
			}
			// The worn teddy's box sits behind the pet, on the side opposite the one it faces, and
			// it is scaled like the hedgehog box.
			if (item == game.Pet.WornTeddy) {
				if (game.Pet.Burrowing || game.Pet.Falling) {
					input.Suspend();
				} else {
					double scale = PixelAssets.UserScale;
					Rect teddyBounds = new(game.PetPosition.X + (game.FacingRight ? -31 : 1) * scale, game.PetPosition.Y + 32 - 52 * scale, 30 * scale, 35 * scale);
					if (RegionCovered(teddyBounds)) {
						input.Suspend();
					} else {
						input.Place(teddyBounds);
					}
				}
			} else {
				Rect bounds = SpriteAssets.ItemInteractionBounds(item, game.Ground);
				if (item.Kind == ItemKind.TrashLid) {
					// The trash lid uses a larger hit box than its drawn bounds.
					bounds = PixelAssets.TrashLidHitBounds(item, game.Ground);
				}
				if (RegionCovered(bounds)) {
					input.Suspend();
				} else {
					input.Place(bounds);
				}
			}
		}
		// Every item window raises itself when it is placed, so the pet window is raised after
		// them all to stay clickable on top.
		petInput.Raise();
	}

	private void SyncQuestion() {
		// Hides the question while the pet is hidden, outside companion mode, covered by a
		// maximized window, or when no question is waiting.
		if (!Active || game.Mode != Mode.Companion || RegionCovered(new Rect(game.PetPosition.X - 42, game.PetPosition.Y - 80, 84, 120)) || !game.Conversation.Waiting(game.Pet.Memory)) {
			questionWindow?.Hide();
			return;
		}
		// Created on first need and reused afterwards. Its callback saves the state and reports
		// the change after an answer.
		questionWindow ??= new CompanionQuestionWindow(this, game, () => {
			persist();
			GameStateChanged?.Invoke();
		});
		questionWindow.Sync();
		questionWindow.Place(game.PetPosition);
	}

	private nint Hook(nint hwnd, int msg, nint wp, nint lp, ref bool handled) {
		// Every WM_HOTKEY is marked handled, including unknown ids. The visibility key alternates
		// between showing and hiding the pet.
		if (msg == WmHotkey) {
			int id = wp.ToInt32();
			if (id == DeveloperHotkey) {
				DeveloperRequested?.Invoke();
			} else if (id == PauseHotkey) {
				TogglePause();
			} else if (id == VisibilityHotkey) {
				if (Active) {
					DeactivatePet();
				} else {
					ActivatePet();
				}
			}
			handled = true;
		}
		return IntPtr.Zero;
	}

	/// <summary>
	/// Sends WM_HOTKEY synchronously through the window's hook, the same path used by a real key
	/// press.
	/// </summary>
	internal void TestHotkey(int id) {
		Native.SendMessage(handle, WmHotkey, new IntPtr(id), IntPtr.Zero);
	}

	/// <summary>
	/// Scripted checks run against the live windows. Check throws with the failed name at the first
	/// failure, so the list is returned only if every check passed.
	/// </summary>
	internal List<string> TestInteractions() {
		List<string> checks = [];
		void Check(bool condition, string name) {
			if (!condition) {
				throw new Exception(name);
			}
			checks.Add(name);
		}
		ActivatePet();
		Check(MoveTrackingAvailable, "Windows move/resize events suspend platform tracking while the user drags a window");
		SyncInteractions();
		petInput?.UpdateLayout();
		List<Rect> workAreas = Native.GetMonitorWorkAreas(this);
		Check(workAreas.Count >= 1 && game.WorkAreas.Count == workAreas.Count && Math.Abs(Width - SystemParameters.VirtualScreenWidth) < 1 && Math.Abs(Height - SystemParameters.VirtualScreenHeight) < 1, "Overlay covers the full virtual desktop and imports every monitor work area");
		bool independentInput = petInput != null && petInput.IsVisible && petInput.Width < 100 && petInput.IndependentTopLevelForTest && IsClickThrough;
		Check(independentInput, $"Pet has an independent topmost input window while desktop renderer stays click-through (active={Active}, hotkeys={HotkeyProblem}, input={petInput != null}, visible={petInput?.IsVisible}, width={petInput?.Width}, clickThrough={IsClickThrough})");

		// Presses on the pet and moves it by (80, -100); the pet must be held and displaced by
		// more than 50 units.
		Point start = game.PetPosition;
		petInput!.PressForTest(start);
		petInput.MovePointer(start + new Vector(80, -100));
		bool dragged = game.Pet.Held && petInput.DragActive && (game.PetPosition - start).Length > 50;
		Check(dragged, "Drag handlers pick up and move Hazel without taking keyboard focus");
		DeactivatePet();
		Check(!petInput.IsVisible && !petInput.IsMouseCaptured && !petInput.DragActive && !game.Pet.Held, "The Hide friend control hides the input window and releases an active drag");
		ActivatePet();
		SyncInteractions();
		petInput.UpdateLayout();
		petInput.TapForTest();
		Check(game.Room.Diary.Has(CareAction.Petted, CareDiary.Today), "A short click routes through the petting handler");

		PetItem teddy = game.Room.DeployAt(ItemKind.Plush, game, new Point(game.PetPosition.X, game.PetPosition.Y + 32));
		teddy.X = game.PetPosition.X;
		teddy.Y = game.PetPosition.Y + 32;
		game.Pet.WearPlushForUiTest(game, teddy);
		game.Pet.Memory.Joy = 40;
		SyncInteractions();
		Check(game.Pet.BackpackLocked(game) && itemInputs.TryGetValue(teddy.Id, out InteractionWindow? teddyInput) && teddyInput.IsVisible && petInput.IsVisible, "A worn teddy has its own rear grab area while the front petting window remains active");
		petInput.TapForTest();
		Check(game.Room.Diary.Has(CareAction.Petted, CareDiary.Today) && game.Pet.Memory.Joy > 40, "Clicking Hazel while the teddy is equipped still performs a real daily pat");
		game.Pet.RemoveBackpack(game);
		game.Room.Remove(teddy, game);
		SyncInteractions();

		PetItem plant = game.Room.Spawn(ItemKind.Plant, game);
		SyncInteractions();
		Check(itemInputs.ContainsKey(plant.Id) && itemInputs[plant.Id].Width <= 140 && itemInputs[plant.Id].Height <= 120, "A newly spawned item keeps a compact bounded input window sized to its illustrated object");
		InteractionWindow plantInput = itemInputs[plant.Id];
		Point grab = new(plant.X, plant.Floor(game.Ground) - 30);
		double floorBefore = plant.Floor(game.Ground);
		plantInput.PressForTest(grab);
		plantInput.MovePointer(grab + new Vector(-50, -160));
		plantInput.ReleasePointer();
		// The drop point is expected 160 units higher, clamped to the same screen band used by the
		// drag handler.
		double expectedFloor = Math.Clamp(floorBefore - 160, 80, game.Height - 8);
		Check(Math.Abs(plant.Floor(game.Ground) - expectedFloor) < 1, "Object drag handlers move vertically off the taskbar within safe screen bounds");
		bool thrown = plant.VelocityX < 0 && plant.FallVelocity < 0;
		Check(thrown, $"The live drag handler transfers recent two-axis cursor velocity into a released object (vx={plant.VelocityX:0.0}, vy={plant.FallVelocity:0.0}, falling={plant.Falling})");
		SyncInteractions();
		Check(Math.Abs(plantInput.Top + plantInput.Height - plant.Floor(game.Ground)) < 1, "Object input window follows its new vertical position");
		Point regrab = new(plant.X, plant.Floor(game.Ground) - 30);
		plantInput.PressForTest(regrab);
		plantInput.MovePointer(regrab + new Vector(70, -20));
		// Advancing time by 0.5 s, beyond the 0.35 s window, makes freshness zero, so the release
		// must leave the plant motionless.
		game.Time += 0.5;
		plantInput.ReleasePointer();
		Check(plant.VelocityX == 0 && plant.FallVelocity == 0, "Pausing before release discards stale cursor momentum instead of causing a delayed throw");

		foreach (ItemKind kind in new[] { ItemKind.AutoFeeder, ItemKind.Fountain }) {
			PetItem station = game.Room.Spawn(kind, game);
			station.Filled = true;
			station.InUse = true;
			game.Pet.GoTo(game, station);
			SyncInteractions();
			InteractionWindow stationInput = itemInputs[station.Id];
			double startX = station.X;
			Point press = new(station.X, station.Floor(game.Ground) - 25);
			stationInput.PressForTest(press);
			stationInput.MovePointer(press + new Vector(65, -35));
			stationInput.ReleasePointer();
			bool interrupted = Math.Abs(station.X - startX - 65) < 1 && !station.InUse && game.Pet.TargetItem != station && stationInput.Width <= RoomArt.Bounds(station, game.Ground).Width;
			Check(interrupted, $"The live {kind} input interrupts use, follows the visible pixel artwork, and remains draggable");
		}

		PetItem jingle = game.Room.Spawn(ItemKind.Jingle, game);
		SyncInteractions();
		game.Pet.Pose = PetPose.Sleep;
		InteractionWindow jingleInput = itemInputs[jingle.Id];
		Point jinglePress = new(jingle.X, game.Ground - 20);
		jingleInput.PressForTest(jinglePress);
		// Four moves of 30 units alternating left and right, 0.1 s apart, must trigger a shake on
		// the jingle toy.
		foreach (double dx in new[] { 30d, -30d, 30d, -30d }) {
			game.Time += 0.1;
			jingleInput.MovePointer(jinglePress + new Vector(dx, 0));
		}
		jingleInput.ReleasePointer();
		Check(game.Pet.Pose == PetPose.Wake && game.Pet.TargetItem == null && game.Pet.WakeTargetItemForTest == jingle && jingle.JingleUntil > game.Time, "Dragging the jingly toy routes through the input handler, plays the wake animation, then attracts Hazel");

		PetItem bin = game.Room.Spawn(ItemKind.TrashBin, game);
		PetItem lid = game.Room.LidFor(bin);
		SyncInteractions();
		Check(itemInputs[bin.Id].HasPutAway && !itemInputs[lid.Id].HasPutAway && bin.Filled, "The deployed bin and its fitted lid each receive the correct desktop interaction surface");
		Point lidPoint = new(lid.X, lid.Floor(game.Ground));
		InteractionWindow lidInput = itemInputs[lid.Id];
		lidInput.PressForTest(lidPoint);
		lidInput.MovePointer(lidPoint + new Vector(125, -25));
		lidInput.ReleasePointer();
		Check(!bin.Filled && Math.Abs(lid.X - bin.X) > 80, "Dragging the lid through its live input window physically opens the trash bin");
		SyncInteractions();
		lidPoint = new Point(lid.X, lid.Floor(game.Ground));
		lidInput.PressForTest(lidPoint);
		lidInput.MovePointer(new Point(bin.X, bin.Floor(game.Ground) - 54));
		lidInput.ReleasePointer();
		Check(bin.Filled && Math.Abs(lid.X - bin.X) < 1, "Dropping the lid through its live input window closes the trash bin again");

		// A real native window acts as a platform. The pet must land on it, then start falling
		// once the window is closed and the platforms are cleared.
		TestSupportWindow support = new();
		try {
			support.Show();
			nint supportHandle = new WindowInteropHelper(support).Handle;
			Rect? platform = Native.ReadPlatform(supportHandle, this);
			Check(platform.HasValue, "Native window geometry recognizes a real open support window");
			game.Room.Platforms.Clear();
			game.Room.Platforms.Add(new WindowPlatform(supportHandle.ToInt64(), platform!.Value, "", ""));
			game.Pet.PickUp(game);
			game.Pet.DragTo(game, new Point(platform.Value.Left + 100, platform.Value.Top - 100));
			game.Pet.Drop(game);
			for (int frame = 0; frame < 80 && game.Pet.Falling; frame++) {
				game.Update(0.016, default);
			}
			Check(game.Pet.SupportId == supportHandle.ToInt64(), "Pet lands on a native window support");
			support.Close();
			Check(!Native.ReadPlatform(supportHandle, this).HasValue, "Closing the native support invalidates its geometry");
			game.Room.Platforms.Clear();
			game.Pet.SyncSupport(game);
			Check(game.Pet.Falling, "Closed native support starts gravity");
			DeactivatePet();
			Check(itemInputs.Values.All(i => !i.IsVisible), "The Hide friend control hides all item interaction windows");
			return checks;
		} finally {
			support.Dispose();
		}
	}
}
