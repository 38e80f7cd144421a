namespace InfoCenter.DatabaseClasses
{
    /// <summary>
    /// Marker for the data transfer objects of the configuration tables.
    /// </summary>
    public interface IDto
    {
    }
}
