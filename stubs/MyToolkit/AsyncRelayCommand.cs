// Stand-in for the MyToolkit package: a command that runs an asynchronous method, and cannot run again until that finishes.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MyToolkit.Command
{
	public class AsyncRelayCommand : ICommand
	{
		readonly Func<Task> execute;
		bool isRunning;

		public AsyncRelayCommand(Func<Task> execute) => this.execute = execute;

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter) => !isRunning;

		public async void Execute(object parameter)
		{
			SetRunning(true);
			try { await execute(); }
			finally { SetRunning(false); }
		}

		void SetRunning(bool running)
		{
			isRunning = running;
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
