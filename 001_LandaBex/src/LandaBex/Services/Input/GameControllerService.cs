/*
 * Keeps a process-wide list of connected raw game controllers and turns their polled readings into
 * press and release events. The list lives in _controllers under _gate. Refresh and clear replace
 * the list and raise DevicesChanged, while a background loop copies it on each pass and compares
 * every button, axis half and hat position with its last reported value, raising InputChanged only
 * on change. Controller add and remove notifications, and any read failure, all lead to
 * RearmDetectionAsync, which stops polling, clears the list, waits, rescans and restarts, one
 * rearm at a time.
 */
using Windows.Gaming.Input;
using LandaBex.Models.Devices;

namespace LandaBex.Services.Input
{
    public sealed class GameControllerService
    {
        /// <summary>
        /// Guards _controllers; every reader copies the list under this lock, so enumeration never
        /// races a refresh.
        /// </summary>
        private readonly object _gate = new();
        private readonly List<ControllerState> _controllers = new();
        /// <summary>
        /// Lets only one RearmDetectionAsync run at a time, so overlapping device events and read
        /// failures queue instead of interleaving their stop, clear, scan and start steps.
        /// </summary>
        private readonly SemaphoreSlim _restartGate = new(1, 1);

        /// <summary>
        /// Non-null while a poll loop owns it; PollAsync clears it on exit only if it still refers
        /// to that loop's source.
        /// </summary>
        private CancellationTokenSource? _pollingCts;
        private Task? _pollingTask;

        public static GameControllerService Instance { get; } = new();

        public event EventHandler? DevicesChanged;
        public event EventHandler<ControllerInputEvent>? InputChanged;

        /// <summary>
        /// Scans once before subscribing; polling stays off until Start is called.
        /// </summary>
        private GameControllerService()
        {
            RefreshDevices();
            RawGameController.RawGameControllerAdded += OnRawGameControllerChanged;
            RawGameController.RawGameControllerRemoved += OnRawGameControllerChanged;
        }

        public IReadOnlyList<ControllerDeviceItem> GetDevices()
        {
            lock (_gate)
            {
                // Returns a copy, so callers may keep or enumerate it while a rescan empties the
                // shared list.
                return _controllers.Select(x => x.Device).ToList();
            }
        }

        public void RefreshDevices()
        {
            // If the scan throws, the list is left empty rather than partly filled; DevicesChanged
            // is raised on both paths, after the lock is released.
            try
            {
                lock (_gate)
                {
                    _controllers.Clear();
                    foreach (var controller in RawGameController.RawGameControllers)
                    {
                        _controllers.Add(CreateState(controller));
                    }
                }

                RaiseDevicesChanged();
            }
            catch
            {
                lock (_gate)
                {
                    _controllers.Clear();
                }

                RaiseDevicesChanged();
            }
        }

        public void Start()
        {
            // Does nothing while a loop is still running; otherwise it cancels any leftover source
            // before starting a new loop.
            if (_pollingCts is not null && _pollingTask is not null && !_pollingTask.IsCompleted)
            {
                return;
            }

            Stop();

            _pollingCts = new CancellationTokenSource();
            // PollAsync runs synchronously up to its first delay, so the first pass happens on the
            // caller's thread.
            _pollingTask = PollAsync(_pollingCts.Token);
        }

        public void Stop()
        {
            // Only signals cancellation and does not await the task; the loop exits when it next
            // checks the token or its delay is cancelled.
            _pollingCts?.Cancel();
            _pollingCts = null;
        }

        public void RestartDetection()
        {
            Stop();
            ClearDevices();
            RefreshDevices();
            Start();
        }

        /// <summary>
        /// The settle delay gives devices time to finish appearing or disappearing before the
        /// rescan, and a value of zero or less skips both waits. For example,
        /// RearmDetectionAsync(250) clears the list, waits 250 ms, rescans, waits 100 ms, then
        /// polls.
        /// </summary>
        public async Task RearmDetectionAsync(int settleDelayMs = 650)
        {
            await _restartGate.WaitAsync();
            try
            {
                Stop();
                // Clearing raises DevicesChanged with an empty list, so listeners see the devices
                // vanish before the rescan reports them again.
                ClearDevices();

                if (settleDelayMs > 0)
                {
                    await Task.Delay(settleDelayMs);
                }

                RefreshDevices();

                if (settleDelayMs > 0)
                {
                    await Task.Delay(100);
                }

                Start();
            }
            finally
            {
                _restartGate.Release();
            }
        }

        private void ClearDevices()
        {
            lock (_gate)
            {
                _controllers.Clear();
            }

            RaiseDevicesChanged();
        }

        private static ControllerState CreateState(RawGameController controller)
        {
            // Negative counts become zero so the arrays can be allocated. Previous values start at
            // their defaults, so a button already held on the first poll is reported as a press.
            var buttonCount = Math.Max(0, controller.ButtonCount);
            var axisCount = Math.Max(0, controller.AxisCount);
            var switchCount = Math.Max(0, controller.SwitchCount);
            var displayName = string.IsNullOrWhiteSpace(controller.DisplayName)
                ? "Mando sin nombre"
                : controller.DisplayName;

            return new ControllerState
            {
                Controller = controller,
                Device = new ControllerDeviceItem
                {
                    Id = BuildDeviceId(controller),
                    Name = displayName,
                    ButtonCount = buttonCount,
                    AxisCount = axisCount,
                    SwitchCount = switchCount
                },
                Buttons = new bool[buttonCount],
                PreviousButtons = new bool[buttonCount],
                Switches = new GameControllerSwitchPosition[switchCount],
                PreviousSwitches = new GameControllerSwitchPosition[switchCount],
                Axes = new double[axisCount],
                PreviousAxisPositive = new bool[axisCount],
                PreviousAxisNegative = new bool[axisCount]
            };
        }

        private static string BuildDeviceId(RawGameController controller)
        {
            var name = string.IsNullOrWhiteSpace(controller.DisplayName)
                ? "unknown"
                : controller.DisplayName.Trim();

            var position = 0;
            foreach (var other in RawGameController.RawGameControllers)
            {
                if (string.Equals(other.NonRoamableId, controller.NonRoamableId, StringComparison.Ordinal))
                {
                    break;
                }

                var otherName = string.IsNullOrWhiteSpace(other.DisplayName)
                    ? "unknown"
                    : other.DisplayName.Trim();
                if (other.HardwareVendorId == controller.HardwareVendorId
                    && other.HardwareProductId == controller.HardwareProductId
                    && string.Equals(otherName, name, StringComparison.Ordinal))
                {
                    position++;
                }
            }

            // Example: vendor 10, product 255 and name " Pad " give "000A:00FF:Pad"; a blank name
            // gives "unknown" in the last field. A second connected controller of the same model
            // gets ":2" appended, a third ":3", and so on.
            var id = $"{controller.HardwareVendorId:X4}:{controller.HardwareProductId:X4}:{name}";
            return position > 0 ? $"{id}:{position + 1}" : id;
        }

        private async Task PollAsync(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    List<ControllerState> snapshot;

                    lock (_gate)
                    {
                        // Polls a copy, so a concurrent refresh can replace the list without
                        // disturbing this pass.
                        snapshot = _controllers.ToList();
                    }

                    foreach (var state in snapshot)
                    {
                        PollController(state);
                    }

                    try
                    {
                        // A 25 ms wait between passes gives at most about forty passes per second.
                        await Task.Delay(25, token);
                    }
                    catch (TaskCanceledException)
                    {
                        break;
                    }
                }
            }
            finally
            {
                // A restarted loop may already have stored its own source here; comparing tokens
                // stops this ending loop from clearing it.
                if (_pollingCts is not null && _pollingCts.Token.Equals(token))
                {
                    _pollingCts = null;
                }
            }
        }

        private void RaiseDevicesChanged()
        {
            try
            {
                // Handler exceptions are swallowed, so a failing listener cannot break a refresh.
                DevicesChanged?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
            }
        }

        private void PollController(ControllerState state)
        {
            try
            {
                // Fills the arrays sized in CreateState in place, reusing them on every pass.
                state.Controller.GetCurrentReading(
                    state.Buttons,
                    state.Switches,
                    state.Axes);

                for (var i = 0; i < state.Buttons.Length; i++)
                {
                    var isPressed = state.Buttons[i];
                    if (isPressed == state.PreviousButtons[i])
                    {
                        continue;
                    }

                    RaiseInput(
                        state,
                        $"Button:{i}",
                        BuildButtonDisplayName(state, i),
                        isPressed);

                    // The previous value is updated only after the event, so each transition
                    // raises exactly one event.
                    state.PreviousButtons[i] = isPressed;
                }

                for (var i = 0; i < state.Axes.Length; i++)
                {
                    // Readings run from 0 to 1 with rest near 0.5, so each axis acts as two
                    // virtual buttons with a dead zone between 0.25 and 0.75. Example: 0.8 presses
                    // the + half, returning to 0.5 releases it, and 0.1 presses the - half.
                    var positive = state.Axes[i] > 0.75;
                    var negative = state.Axes[i] < 0.25;

                    if (positive != state.PreviousAxisPositive[i])
                    {
                        RaiseInput(state, $"Axis:{i}:+", $"Eje {i + 1} +", positive);
                        state.PreviousAxisPositive[i] = positive;
                    }

                    if (negative != state.PreviousAxisNegative[i])
                    {
                        RaiseInput(state, $"Axis:{i}:-", $"Eje {i + 1} -", negative);
                        state.PreviousAxisNegative[i] = negative;
                    }
                }

                for (var i = 0; i < state.Switches.Length; i++)
                {
                    if (state.Switches[i] == state.PreviousSwitches[i])
                    {
                        continue;
                    }

                    // A hat move raises a release for the old direction, then a press for the new
                    // one. Example: Up to Right gives Switch:0:Up released, then Switch:0:Right
                    // pressed; a move to Center gives only the release.
                    if (state.PreviousSwitches[i] != GameControllerSwitchPosition.Center)
                    {
                        var released = state.PreviousSwitches[i];
                        RaiseInput(state, $"Switch:{i}:{released}", $"Hat {i + 1} {released}", false);
                    }

                    if (state.Switches[i] != GameControllerSwitchPosition.Center)
                    {
                        var pressed = state.Switches[i];
                        RaiseInput(state, $"Switch:{i}:{pressed}", $"Hat {i + 1} {pressed}", true);
                    }

                    state.PreviousSwitches[i] = state.Switches[i];
                }
            }
            catch
            {
                // Any failure while reading this controller starts a rearm with a 250 ms settle;
                // it is not awaited, and _restartGate serialises it with other rearms.
                _ = RearmDetectionAsync(250);
            }
        }

        private void RaiseInput(
            ControllerState state,
            string inputCode,
            string displayName,
            bool isPressed)
        {
            try
            {
                // Listener exceptions are swallowed, so one bad handler cannot stop the remaining
                // inputs of this pass from being reported.
                InputChanged?.Invoke(this, new ControllerInputEvent
                {
                    DeviceId = state.Device.Id,
                    DeviceName = state.Device.Name,
                    InputCode = inputCode,
                    DisplayName = displayName,
                    IsPressed = isPressed
                });
            }
            catch
            {
            }
        }

        private static string BuildButtonDisplayName(ControllerState state, int buttonIndex)
        {
            try
            {
                var label = state.Controller.GetButtonLabel(buttonIndex);
                // Falls back to a one-based number when the device reports no label or the query
                // throws; button index 0 becomes "Boton 1".
                if (label != GameControllerButtonLabel.None)
                {
                    return label.ToString();
                }
            }
            catch
            {
            }

            return $"Boton {buttonIndex + 1}";
        }

        private void OnRawGameControllerChanged(object? sender, RawGameController e)
        {
            // Both additions and removals trigger a full rearm with a 350 ms settle rather than an
            // incremental update.
            _ = RearmDetectionAsync(350);
        }

        /// <summary>
        /// Buttons, Switches and Axes are buffers for the latest reading. The Previous arrays hold
        /// the last values reported through InputChanged and have matching lengths.
        /// </summary>
        private sealed class ControllerState
        {
            public RawGameController Controller { get; init; } = default!;
            public ControllerDeviceItem Device { get; init; } = default!;
            public bool[] Buttons { get; init; } = Array.Empty<bool>();
            public bool[] PreviousButtons { get; init; } = Array.Empty<bool>();
            public GameControllerSwitchPosition[] Switches { get; init; } = Array.Empty<GameControllerSwitchPosition>();
            public GameControllerSwitchPosition[] PreviousSwitches { get; init; } = Array.Empty<GameControllerSwitchPosition>();
            public double[] Axes { get; init; } = Array.Empty<double>();
            public bool[] PreviousAxisPositive { get; init; } = Array.Empty<bool>();
            public bool[] PreviousAxisNegative { get; init; } = Array.Empty<bool>();
        }
    }
}
