using System;
using System.Collections.Generic;

namespace ReplicationUtilite.DomainLayer
{
	/// <summary>
	/// Объект-значение, описывающий порт
	/// </summary>
	public class Port : ValueObject<Port>
	{
		public String Name { get; private set; }

		public String Description { get; private set; }

		public Port(String name, String description)
		{
			Name = name;
			Description = description;
		}

		/// <summary>
		/// Атрибуты, по которым производится сравнение одного объекта с другими.
		/// </summary>
		/// <returns>
		/// Набор всех атрибутов
		/// </returns>
		protected override IEnumerable<Object> GetEqualityAttributes()
		{
			// Equality and the hash use Name and Description. PortRepository keys ports by Name
			// alone.
			yield return Name;
			yield return Description;
		}
	}
}
