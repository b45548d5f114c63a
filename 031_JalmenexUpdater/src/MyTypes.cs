namespace Jalmenex.Updater
{
	/// <summary>
	/// Делегат для метода с возвращаемым значением и без параметров.
	/// </summary>
	/// <typeparam name="T">Тип возвращаемого значения.</typeparam>
	/// <returns>Возвращаемое значение параметра.</returns>
	internal delegate T Func<out T>();
}
