/*
 * Wraps a WPF MediaPlayer to play one audio file at a time, tracking open, loading and play state
 * and raising events as that state changes. Opening is asynchronous: OpenFile starts the load and
 * sets Opening, and OnMediaOpened later sets Opened, runs any play request queued in
 * _loadedInternal, then raises Loaded. Play calls made before the media has opened are deferred
 * this way rather than dropped. Close resets all state and releases the player, and OpenFile calls
 * it first when a player already exists, so only one file is held at once.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace RalviDor.EmailClient;

public class AudioHandler
{
	public enum PlayStatus
	{
		Stopped,
		Paused,
		Playing
	}

	private MediaPlayer _player;

	/// <summary>
	/// Cached duration in seconds, filled lazily once the player reports a NaturalDuration and
	/// cleared by Close.
	/// </summary>
	private double? _length;

	/// <summary>
	/// One-shot callback that OnMediaOpened runs and then clears; it holds a deferred Play request,
	/// and a newer assignment replaces an earlier one.
	/// </summary>
	private Action _loadedInternal;

	public PlayStatus Status { get; private set; }

	public bool Opened { get; private set; }

	public bool Opening { get; private set; }

	public string FilePath { get; private set; }

	public string? Label { get; set; }

	/// <summary>
	/// Null until the media has loaded far enough to report a duration; the first successful read
	/// is cached in _length.
	/// </summary>
	public double? Length
	{
		get
		{
			double? length = _length;
			if (!length.HasValue)
			{
				if (_player != null && _player.NaturalDuration.HasTimeSpan)
				{
					_length = _player.NaturalDuration.TimeSpan.TotalSeconds;
					return _length;
				}
				return null;
			}
			return length;
		}
	}

	public double? Position => _player?.Position.TotalSeconds;

	/// <summary>
	/// Position as a fraction of Length, e.g. 30 s into a 120 s file gives 0.25; null when there is
	/// no player or the length is unknown or zero.
	/// </summary>
	public double? RelativePosition
	{
		get
		{
			double? num = Length;
			if (_player != null && num.HasValue && num.Value > 0.0)
			{
				return _player.Position.TotalSeconds / num.Value;
			}
			return null;
		}
	}

	public double? Volume
	{
		get
		{
			return _player?.Volume;
		}
		set
		{
			if (_player != null)
			{
				// A null value becomes 0 and the result is clamped to 0..1, so 1.5 sets full
				// volume and -2 mutes.
				_player.Volume = Math.Min(Math.Max(value.GetValueOrDefault(), 0.0), 1.0);
			}
		}
	}

	public event Action Loaded;

	public event Action PlayStarted;

	public event Action PlayPaused;

	public event Action PlayStopped;

	public event Action PlayFinished;

	public AudioHandler(string path)
	{
		Open(path);
	}

	public AudioHandler(string? path = null, string? label = null)
	{
		if (path != null)
		{
			Open(path);
		}
		Label = label;
	}

	~AudioHandler()
	{
		// Close is queued on the dispatcher that owns the player, since a WPF MediaPlayer is tied
		// to its owning thread rather than the finalizer thread.
		_player?.Dispatcher.BeginInvoke(new Action(Close));
	}

	public void Open(string path)
	{
		// Ignored while an earlier open is still pending.
		if (!Opening)
		{
			OpenFile(path);
		}
	}

	public void OpenIfNull(string path)
	{
		if (_player == null && !Opening)
		{
			Open(path);
		}
	}

	public bool TogglePlayStop()
	{
		// Any state other than Stopped, including Paused, stops; the result is false when Play was
		// only deferred until load.
		if (Status != PlayStatus.Stopped)
		{
			Stop();
		}
		else
		{
			Play();
		}
		return Status == PlayStatus.Playing;
	}

	public bool TogglePlayPause()
	{
		if (Status == PlayStatus.Playing)
		{
			Pause();
		}
		else
		{
			Play();
		}
		return Status == PlayStatus.Playing;
	}

	public void Play()
	{
		if (_player != null && Status != PlayStatus.Playing)
		{
			if (!Opened)
			{
				// Not loaded yet: remember the request so OnMediaOpened starts playback.
				_loadedInternal = new Action(Play);
				return;
			}
			_player.Play();
			Status = PlayStatus.Playing;
			this.PlayStarted?.Invoke();
		}
	}

	public void Play(string path)
	{
		// When a file is already open, path is ignored and that file plays.
		if (_player != null && Opened)
		{
			Play();
			return;
		}
		OpenFile(path);
		_loadedInternal = new Action(Play);
	}

	public void Pause()
	{
		if (_player != null && _player.CanPause)
		{
			_player?.Pause();
			Status = PlayStatus.Paused;
			this.PlayPaused?.Invoke();
		}
	}

	public void Stop()
	{
		if (_player != null)
		{
			_player.Stop();
			Status = PlayStatus.Stopped;
			this.PlayStopped?.Invoke();
		}
	}

	public void Close()
	{
		Opened = false;
		FilePath = null;
		Opening = false;
		_length = null;
		Status = PlayStatus.Stopped;
		_loadedInternal = null;
		if (_player != null)
		{
			Stop();
			_player.Close();
			_player = null;
		}
	}

	public double? SetVolume(double volume)
	{
		if (_player != null)
		{
			_player.Volume = Math.Min(Math.Max(volume, 0.0), 1.0);
			return _player.Volume;
		}
		return null;
	}

	public void SetPosition(double seconds)
	{
		if (_player != null)
		{
			_player.Position = TimeSpan.FromSeconds(seconds);
		}
	}

	public void SetPositionPercent(double percent)
	{
		SetPositionRelative(percent / 100.0);
	}

	public void SetPositionRelative(double position)
	{
		if (_player != null)
		{
			double? length = GetLength();
			if (length.HasValue)
			{
				// Clamps the fraction to 0..1 and scales it by the length, e.g. 0.5 on a 200 s
				// file seeks to 100 s; SetPositionPercent(50) reaches this with 0.5. Nothing
				// happens until the length is known.
				_player.Position = TimeSpan.FromSeconds(length.Value * Math.Min(Math.Max(position, 0.0), 1.0));
			}
		}
	}

	private void OpenFile(string? path)
	{
		if (string.IsNullOrWhiteSpace(path))
		{
			return;
		}
		try
		{
			if (_player != null)
			{
				Close();
			}
			_player = new MediaPlayer();
			_player.MediaOpened += OnMediaOpened;
			_player.MediaFailed += OnMediaFailed;
			Opening = true;
			_player.Open(new Uri(path));
			FilePath = path;
			_player.MediaEnded += OnMediaEnded;
		}
		catch
		{
			// A path that cannot be turned into a Uri lands here, leaving no player and no pending
			// open.
			_player = null;
			Opening = false;
		}
	}

	private void OnMediaEnded(object sender, EventArgs args)
	{
		Status = PlayStatus.Stopped;
		Stop();
		// Raised after the PlayStopped event that Stop fires.
		this.PlayFinished?.Invoke();
	}

	private void OnMediaOpened(object sender, EventArgs args)
	{
		Opened = true;
		Opening = false;
		_loadedInternal?.Invoke();
		_loadedInternal = null;
		this.Loaded?.Invoke();
	}

	private void OnMediaFailed(object sender, EventArgs args)
	{
		Opened = false;
		Opening = false;
		_loadedInternal = null;
	}

	/// <summary>
	/// Same lazy caching as the Length property.
	/// </summary>
	private double? GetLength()
	{
		if (_length.HasValue)
		{
			return _length.Value;
		}
		if (_player == null || !_player.NaturalDuration.HasTimeSpan)
		{
			return null;
		}
		return _length = _player.NaturalDuration.TimeSpan.TotalSeconds;
	}
}
