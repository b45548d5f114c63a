/*
 * A status with a name, description, priority and image, which can be compared for equality with
 * other statuses.
 */
using System;
using System.Drawing;

namespace Configurer.CommonObjects.Interfaces
{
    public interface IStatus: IEquatable<IStatus>
    {
        string Name { get; }
        string Description { get; }
        int Priority { get; }
        Bitmap Image { get; }
    }
}
