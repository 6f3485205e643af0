/*
 * Holds a file path, a progress value and completed/error flags for data binding. Each setter
 * ignores unchanged values and routes real changes through a shared invocator instead of raising
 * PropertyChanged directly.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using KKCore.ViewModel;

namespace AbNormalize.ViewModel.Vo
{
	public class StatusVo : INotifyPropertyChanged
	{
		/// <summary>
		/// Created in the constructor. Every setter's notification passes through it, so it exists
		/// before any property can change.
		/// </summary>
		private readonly StaggeredPropertyChangedInvocator _staggeredPropertyChangedInvocator;
		private double _progress;
		private string _filePath;
		private bool _completed;
		private bool _error;

		public bool Completed
		{
			get
			{
				return _completed;
			}
			set
			{
				if (value == _completed)
				{
					return;
				}
				_completed = value;
				OnPropertyChanged();
			}
		}

		public bool Error
		{
			get
			{
				return _error;
			}
			set
			{
				if (value == _error)
				{
					return;
				}
				_error = value;
				OnPropertyChanged();
			}
		}
		public string FilePath
		{
			get
			{
				return _filePath;
			}
			set
			{
				if (value == _filePath)
				{
					return;
				}
				_filePath = value;
				OnPropertyChanged();
			}
		}

		public StatusVo()
		{
			_staggeredPropertyChangedInvocator = new StaggeredPropertyChangedInvocator(this, 250);
		}
		public double Progress
		{
			get
			{
				return _progress;
			}
			set
			{
				// Uses Equals rather than == so that setting NaN over NaN counts as unchanged and
				// raises no notification.
				if (value.Equals(_progress))
				{
					return;
				}
				_progress = value;
				OnPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills in the calling setter's name, e.g. "Progress". The current
		/// PropertyChanged delegate is read and passed along on each call.
		/// </summary>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			_staggeredPropertyChangedInvocator.Invoke(propertyName, PropertyChanged);
		}
	}
}
