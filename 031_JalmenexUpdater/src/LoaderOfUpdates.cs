using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Jalmenex.Updater.Properties;

namespace Jalmenex.Updater
{
	/// <summary>
	/// Предоставить анализ и поведение конфигурационного файла.
	/// </summary>
	public sealed class LoaderOfUpdates
	{
		private EventHandler<ListEventArgs<Parameter>> allTasksCompleted;

		/// <summary>
		/// Событие завершения всех заданий.
		/// </summary>
		public event EventHandler<ListEventArgs<Parameter>> AllTasksCompleted
		{
			add { lock (_lockEvents) { allTasksCompleted += value; } }
			remove { lock (_lockEvents) { allTasksCompleted -= value; } }
		}

		private readonly object _lockEvents = new object();
		private List<Parameter> _parameters;
		private readonly string _tmpFolder;
		private readonly string _baseAddress;
		private readonly SynchronizationContext _context;

		/// <summary>
		/// Предоставить анализ и поведение конфигурационного файла.
		/// </summary>
		/// <param name="baseAddress">Базовый адрес.</param>
		/// <param name="tmpFolder">Временная папка.</param>
		public LoaderOfUpdates(string baseAddress, string tmpFolder)
		{
			_baseAddress = baseAddress;
			_tmpFolder = tmpFolder;
			_parameters = new List<Parameter>();
			_context = SynchronizationContext.Current;
			Resources.Culture = Thread.CurrentThread.CurrentCulture;
		}

		public string BaseAddress => _baseAddress;


		/// <summary>
		/// Файл конфигурации.
		/// </summary>
		/// <param name="fileConfig">Имя файла конфигурации.</param>
		/// <exception cref="UpdaterException">Ошибка обработки строк в файле конфигурации.</exception>
		public void LoadConfigFile(string fileConfig)
		{
			try
			{
				// Загрузить поток.
				var stream = new StreamReader(OpenFile(_baseAddress, fileConfig));

				// Прочитать файл.
				var strings = stream.ReadToEnd();
				stream.Dispose();

				// Разбить файл на строки и проанализировать их содержимое.
				var sLines = strings.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				var list = new List<Parameter>();
				AnalyserConfigLines.Analysis(sLines, list);
				_parameters = list;
			}
			catch (WebException ex)
			{
				throw new UpdaterException(Resources.String1, ex);
			}
			catch (IOException ex)
			{
				throw new UpdaterException(Resources.String2, ex);
			}
			catch (ArgumentException ex)
			{
				throw new UpdaterException(Resources.String1, ex);
			}
		}

		/// <summary>
		/// Файл конфигурации асинхронный.
		/// </summary>
		/// <param name="fileConfig">Имя файла конфигурации.</param>
		/// <param name="callback">Делегат обратного вызова.</param>
		public void LoadConfigFileAsync(string fileConfig, Action<Exception> callback)
		{
			Exception exResult = null;
			try
			{
				LoadFileAsync(_baseAddress, fileConfig,
					stream =>
					{
						try
						{
							AnalyzeConfigFile(stream);
							callback(null);
						}
						catch (IOException ex)
						{
							exResult = new UpdaterException(Resources.String2, ex);
							callback(exResult);
						}
						catch (ArgumentException ex)
						{
							exResult = new UpdaterException(Resources.String2, ex);
							callback(exResult);
						}
					}
					, callback);
			}
			catch (WebException ex)
			{
				exResult = ex;
				callback(exResult);
			}
			catch (ArgumentException ex)
			{
				exResult = ex;
				callback(exResult);
			}
		}


		/// <summary>
		/// Файл анализа конфигурации.
		/// </summary>
		/// <param name="stream">Входящие данных о конфигурации.</param>
		/// <exception cref="ArgumentNullException">Потоки данных <see cref="stream"/> - пустые.</exception>
		/// <exception cref="UpdaterException">Файл конфигурации поврежден.</exception>
		public void AnalyzeConfigFile(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));

			var pList = new List<Parameter>();
			string strings;
			using (var t = new StreamReader(stream))
				strings = t.ReadToEnd();

			var sLines = strings.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			AnalyserConfigLines.Analysis(sLines, pList);
			_parameters = pList;
		}

		/// <summary>
		/// Обновление файлов конфигурации.
		/// </summary>
		/// <param name="sourcePath"> Путь к исходным файлам конфигурации.</param>
		/// <returns>Обновленные файлы для спасения их данных.</returns>
		public string UpdateConfig(string sourcePath)
		{
			var sb = new StringBuilder();
			foreach (var param in _parameters)
			{
				var vcmp = !string.IsNullOrEmpty(param.FileComparison);

				var srcName = Path.GetFullPath(Path.Combine(sourcePath, string.IsNullOrEmpty(param.SourceFileName) ? param.Name : param.SourceFileName));

				var fileName = vcmp ? Path.GetFullPath(Path.Combine(sourcePath, param.FileComparison)) : srcName;
				var version = vcmp || !string.IsNullOrEmpty(param.Version) ? AssemblyName.GetAssemblyName(fileName).Version.ToString() : null;

				sb.Append("File: " + param.Name + " " + (File.Exists(srcName) ? Hash.ComputeMD5Checksum(srcName) : "0"));
				if (param.Flags != Flags.None)
					sb.Append(" " + param.Flags.ToString().Replace(" ", string.Empty));
				if (!string.IsNullOrEmpty(param.CommandArguments))
					sb.Append("; CommandArguments: " + param.CommandArguments);
				if (!string.IsNullOrEmpty(param.FileComparison))
					sb.Append("; FileComparison: " + param.FileComparison);
				if (!string.IsNullOrEmpty(version) && (vcmp || !string.IsNullOrEmpty(param.Version)))
					sb.Append("; Version: " + version);
				if (!string.IsNullOrEmpty(param.SourceFileName))
					sb.Append("; SourceFileName: " + param.SourceFileName);
				sb.AppendLine();
			}
			return sb.ToString();
		}

		/// <summary>
		/// Открыть файл.
		/// </summary>
		/// <param name="baseAddress">Базовый адрес.</param>
		/// <param name="address">Адрес.</param>
		/// <returns>Поток данных.</returns>
		private static Stream OpenFile(string baseAddress, string address)
		{
			using (var wc = new WebClient())
			{
				wc.Proxy = WebRequest.DefaultWebProxy; // http://social.msdn.microsoft.com/forums/en-US/netsocialsamples/thread/ce36c69e-f180-40ef-95e0-af09573d42e7/
				wc.UseDefaultCredentials = false;
				wc.BaseAddress = baseAddress;
				wc.Credentials = null;
				wc.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
				return wc.OpenRead(address);
			}
		}

		/// <summary>
		/// Загрузка файла <see cref="address"/> асинхронно через <see cref="baseAddress"/>.
		/// Для чтения данных из потока, без сохранения в файл на диске.
		/// </summary>
		/// <param name="baseAddress">Базовый адрес.</param>
		/// <param name="address">Файл для загрузки.</param>
		/// <param name="callbackResult">Делегат обратного вызова для получения <see cref="T:System.IO.Stream"/>.</param>
		/// <param name="callbackError">Делегат обратного вызова для получения ошибки, если таковая произошла.</param>
		/// <exception cref="ArgumentNullException">Делегат обратного вызова <see cref="callbackError"/> пуст.</exception>
		/// <exception cref="ArgumentNullException">Делегат обратного вызова <see cref="callbackResult"/> пуст.</exception>
		public static void LoadFileAsync(string baseAddress, string address, Action<Stream> callbackResult, Action<Exception> callbackError)
		{
			if (callbackResult == null)
				throw new ArgumentNullException(nameof(callbackResult));
			if (callbackError == null)
				throw new ArgumentNullException(nameof(callbackError));

			using (var wc = new WebClient())
			{
				wc.Proxy = WebRequest.DefaultWebProxy; // http://social.msdn.microsoft.com/forums/en-US/netsocialsamples/thread/ce36c69e-f180-40ef-95e0-af09573d42e7/
				wc.UseDefaultCredentials = false;
				wc.BaseAddress = baseAddress;
				wc.Credentials = null;
				wc.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
				wc.OpenReadCompleted +=
				(sender, e) =>
				{
					if (e.Cancelled) return;
					if (e.Error != null)
					{
						callbackError(new WebException(Resources.String1, e.Error));
						return;
					}
					if (e.Result == null) return;
					Action<Stream> tmp = callbackResult;
					tmp.BeginInvoke(e.Result,
						ar =>
						{
							try
							{
								tmp.EndInvoke(ar);
							}
							catch (Exception ex)
							{
								callbackError(ex);
							}
							finally
							{
								e.Result.Dispose();
							}
						}
						, null);
				};
				wc.OpenReadAsync(new Uri(address, UriKind.Relative));
			}
		}

		/// <summary>
		/// Загрузка файла <see cref="address"/> асинхронно через <see cref="_baseAddress"/>.
		/// Для чтения данных из потока, без сохранения в файл на диске.
		/// </summary>
		/// <param name="address">Файл для загрузки.</param>
		/// <param name="callback">
		/// Опциональный <see cref="AsyncCallback"/> делегат обратного вызова.
		/// Делегат <see cref="AsyncCallback"/> вызывается, когда асинхронная операция завершена. 
		/// Если <code>callback</code> является пустым ссылкой , делегат не вызывается.
		/// </param>
		/// <param name="state">
		/// Определенный пользователем объект , который передается делегату обратного вызова.
		/// Этот объект должен быть сохранен для использования в вызове <see cref="EndOpenFile"/> 
		/// метода, чтобы закончить асинхронную операцию чтения.
		/// </param>
		/// <returns>
		/// Объект <see cref="IAsyncResult"/> , который ссылается на асинхронной операции, которая была запущена.
		/// </returns>
		public IAsyncResult BeginOpenFile(string address, AsyncCallback callback, object state)
		{
			return new Func<Stream>(() =>
				{
					using (var wc = new WebClient())
					{
						wc.Proxy = WebRequest.DefaultWebProxy; // http://social.msdn.microsoft.com/forums/en-US/netsocialsamples/thread/ce36c69e-f180-40ef-95e0-af09573d42e7/
						wc.UseDefaultCredentials = false;
						wc.BaseAddress = _baseAddress;
						wc.Credentials = null;
						wc.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
						return wc.OpenRead(new Uri(address, UriKind.Relative));
					}
				}).BeginInvoke(callback, state);
		}

		/// <summary>
		/// Возвращает результат полученной одобренной асинхронной операции, вызванной
		/// <see cref="BeginOpenFile"/> метода.
		/// </summary>
		/// <param name="ar">Ссылка на объект , который представляет эту конкретную выборку на асинхронной операции.</param>
		/// <returns>
		/// Объект <see cref="System.IO.Stream"/> , который ссылается на поток данных операции.
		/// </returns>
		public Stream EndOpenFile(IAsyncResult ar)
		{
			return ((Func<Stream>)((AsyncResult)ar).AsyncDelegate).EndInvoke(ar);
		}

		/// <summary>
		/// Метод проверки наличия обновлений.
		/// </summary>
		/// <param name="sourcePath">Путь к обновляемым файлам.</param>
		/// <returns><см langword="true"/> если обновление требуется, иначе <см langword="false"/>.</returns>
		public bool ExistUpdates(string sourcePath)
		{
			if (_parameters.Count == 0)
				return false;

			return _parameters.Exists(item => IsNeedUpdate(item, sourcePath));
		}

		/// <summary>
		/// Проверить наличие обновления.
		/// </summary>
		/// <param name="p">Параметр обновления.</param>
		/// <param name="sourcePath">Путь к обновляемым файлам.</param>
		/// <returns><см langword="true"/> если нет, то <см langword="false"/>.</returns>>
		private static bool IsNeedUpdate(Parameter p, string sourcePath)
		{
			if (p.CheckDisabled)
				return false;

			var localFile = Path.Combine(sourcePath, string.IsNullOrEmpty(p.FileComparison) ? p.Name : p.FileComparison);
			if ((p.Flags & Flags.Delete) != 0 && !File.Exists(localFile))
				return false;
			try
			{
				if (string.IsNullOrEmpty(p.FileComparison))
					return !string.Equals(p.Hash, Hash.ComputeMD5Checksum(localFile));

				var enumVersion = new VersionChecker(AssemblyName.GetAssemblyName(localFile).Version);
				if (!Version.TryParse(p.Version, out Version remoteVersion))
					return false;
				return enumVersion.IsNewVersionHigher(remoteVersion);
			}
			catch (IOException)
			{
				return true;
			}
			catch (UpdaterException ex) when (ex.InnerException is IOException)
			{
				return true;
			}
			catch (UpdaterException)
			{
				return false;
			}
		}

		/// <summary>
		/// Запуск исполняемых файлов.
		/// </summary>
		/// <param name="sourcePath">Путь к обновляемым файлам.</param>
		/// <param name="host">Узел пользовательского интерфейса.</param>
		public void Run(string sourcePath, IHost host)
		{
			var lp = new List<Parameter>();
			foreach (var item in _parameters)
			{
				if (!IsNeedUpdate(item, sourcePath)) continue;
				lp.Add(item);
				System.Diagnostics.Trace.WriteLine($"Обновить {item}");
				if ((item.Flags & Flags.BreakIfUpdated) != 0)
					break;
			}
			Run(lp, sourcePath, host);
		}

		/// <summary>
		/// Запуск загруженных исполняемых файлов.
		/// </summary>
		/// <param name="parameters">Файлы для обновления.</param>
		/// <param name="sourcePath">Путь к обновляемым файлам.</param>
		/// <param name="host">Узел пользовательского интерфейса.</param>
		/// <param name="isRetry">Повторный запуск для файлов с ошибками; после него ошибки остаются в параметрах.</param>
		private void Run(IEnumerable<Parameter> parameters, string sourcePath, IHost host, bool isRetry = false)
		{
			if (host == null) throw new ArgumentNullException(nameof(host));
			var listUpdated = new List<Parameter>(parameters);
			if (listUpdated.Count == 0)
				FireAllTasksCompleted(listUpdated);
			var count = 0;
			var errorParameters = new List<Parameter>();
			foreach (var param in listUpdated)
			{
				// Формирование локального имени файла.
				param.FileLoaded = CombineWithinFolder(_tmpFolder, param.Name);
				var d = Path.GetDirectoryName(param.FileLoaded);
				if ((d != null) && (!Directory.Exists(d)))
					Directory.CreateDirectory(d);

				DownloadParameterAsync(param,
					parameter =>
					{
						try
						{
							// Сравнивание контрольных сумм.
							if ((parameter.Flags & Flags.Delete) == 0 && !string.Equals(Hash.ComputeMD5Checksum(parameter.FileLoaded), parameter.Hash, StringComparison.OrdinalIgnoreCase))
							{
								parameter.Error = string.Format(Resources.String6, parameter.Name);
								errorParameters.Add(parameter);
								return;
							}

							// Перезапись файла из временного пути в исходный.
							var destFileName = CombineWithinFolder(sourcePath, parameter.Name);
							var dirName = Path.GetDirectoryName(destFileName);
							if (!Directory.Exists(dirName))
								Directory.CreateDirectory(dirName);
							if (File.Exists(destFileName))
								File.Delete(destFileName);
							if ((parameter.Flags & Flags.Delete) == 0)
								File.Move(parameter.FileLoaded, destFileName);

							// Обработка возникшей ошибки.
							Interlocked.Increment(ref count);
							System.Diagnostics.Trace.WriteLine($"Файл {parameter.Name} загружен.");
							_context.Post(e => host.SetText(string.Format(Resources.String5, count, listUpdated.Count)), null);
						}
						catch (Exception ex)
						{
							parameter.Error = ex.Message;
						}
					},
					parameter =>
						_context.Post(e =>
						{
							parameter.IsUpdated = true;

							// Если все задачи завершены.
							if (!listUpdated.Exists(item => !item.IsUpdated))
							{
								// Если есть с ошибками файлы.
								if (errorParameters.Count > 0 && !isRetry)
								{
									// Повторное обновление с ошибками, один раз.
									foreach (var item in errorParameters)
									{
										item.IsUpdated = false;
										item.Error = null;
									}
									Run(errorParameters, sourcePath, host, true);
								}
								else
									FireAllTasksCompleted(listUpdated);
							}
						}, null));
			}
		}

		/// <summary>
		/// Загрузка файла асинхронно.
		/// </summary>
		/// <param name="param">Параметр обновления.</param>
		/// <param name="successCallback">Делегат обратного вызова в случае успешной загрузки.</param>
		/// <param name="callback">Делегат обратного вызова.</param>
		/// <exception cref="ArgumentNullException"><см cref="param"/> пуст.</exception>
		private void DownloadParameterAsync(Parameter param, Action<Parameter> successCallback, Action<Parameter> callback)
		{
			if (param == null) throw new ArgumentNullException(nameof(param));
			if ((param.Flags & Flags.Delete) != 0)
			{
				successCallback?.Invoke(param);
				callback?.Invoke(param);
				return;
			}
			try
			{
				MethodInvoker deleg = () =>
					{
						// Загрузка файла в фоновом режиме, после выполнения callback регистрируется.
						var buffer = new byte[4096];
						int count;
						using (var fs = File.Create(param.FileLoaded))
							using (var stream = OpenFile(_baseAddress, param.Name))
								while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
									fs.Write(buffer, 0, count);
					};
				deleg.BeginInvoke(ar =>
				{
					try
					{
						deleg.EndInvoke(ar);
						successCallback?.Invoke(param);
					}
					catch (Exception ex)
					{
						param.Error = string.Format(Resources.String3, param.Name) + Environment.NewLine +
				                      Environment.NewLine + ex.GetBaseException().Message;
					}
					finally
					{
						callback?.Invoke(param);
					}
				}, null);
			}
			catch (Exception ex)
			{
				param.Error = ex.GetBaseException().Message;
			}
		}

		/// <summary>
		/// Полный путь к файлу <paramref name="relativePath"/> внутри папки <paramref name="basePath"/>.
		/// </summary>
		/// <param name="basePath">Базовая папка.</param>
		/// <param name="relativePath">Относительный путь к файлу.</param>
		/// <returns>Полный путь к файлу.</returns>
		/// <exception cref="UpdaterException">Путь выходит за пределы базовой папки.</exception>
		private static string CombineWithinFolder(string basePath, string relativePath)
		{
			var root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root += Path.DirectorySeparatorChar;
			var fullPath = Path.GetFullPath(Path.Combine(root, relativePath));
			if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
				throw new UpdaterException(string.Format(Resources.String3, relativePath));
			return fullPath;
		}

		// На случай выполнения обновления несколькими потоками.
		private void FireAllTasksCompleted(IList<Parameter> list)
		{
			var param = new ListEventArgs<Parameter>(list);
			allTasksCompleted?.Invoke(this, param);
		}

		/// <summary>
		/// Файл настроек перечисленный устройствами.
		/// </summary>
		/// <returns><see cref="Parameter"/>.</returns>
		public IEnumerable<Parameter> GetExecutableParameters()
		{
			foreach (var item in _parameters)
				if ((item.Flags & Flags.PostExecutable) != 0)
					yield return item;
		}
	}
}
