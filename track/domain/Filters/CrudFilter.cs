namespace track.domain.Filters
{
    /// <summary>One condition of CrudService.GetByFilters: a property, an operator and a value.</summary>
    public class CrudFilter
    {
        public string Column { get; private set; }
        public string Operator { get; private set; }
        public object Value { get; private set; }

        public static CrudFilter Equal(string column, object value) => new CrudFilter { Column = column, Operator = "=", Value = value };
        public static CrudFilter LessThanOrEqual(string column, object value) => new CrudFilter { Column = column, Operator = "<=", Value = value };
        public static CrudFilter GreaterThanOrEqual(string column, object value) => new CrudFilter { Column = column, Operator = ">=", Value = value };
    }
}
