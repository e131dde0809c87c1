// Part 001 example: saves rows through CreateCommandGenerator inside a DbHelperTransHelper, reads them
// back, evaluates a formula over two of their values and prints the lunar date of a given day.
using System;
using System.Data;
using System.Globalization;
using LANBERIO;

class Program
{
    /// <summary>
    /// Formula variables come from one row: each name is read as a column of m_dr and converted to
    /// decimal. An unknown column name throws from the row indexer, and a DBNull value fails the
    /// conversion.
    /// </summary>
    class RowFormula : FormulaParser
    {
        private readonly DataRow m_dr;
        public RowFormula(string strFormula, DataRow dr) : base(strFormula) { m_dr = dr; }
        protected override decimal GetVariantValue(string strVariant) => Convert.ToDecimal(m_dr[strVariant]);
    }

    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: LanberioExample CONNECTION-STRING [yyyy-MM-dd]");
            return 2;
        }
        // The optional date must match yyyy-MM-dd exactly, or ParseExact throws FormatException;
        // without it today's date is used.
        DateTime date = args.Length > 1 ? DateTime.ParseExact(args[1], "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.Today;
        using (var db = new SqlHelper(args[0]))
        {
            if (!db.IsTableExist("Goods"))
            {
                db.ExecuteNonQuery("CREATE TABLE Goods (ID integer primary key autoincrement, Name nvarchar(50), Price decimal(10,2), Qty int)");
            }
            // WHERE 1=0 returns only the table's schema, so the two rows added next are the only
            // rows in dt.
            DataTable dt = db.GetDataTable("SELECT * FROM Goods WHERE 1=0");
            dt.TableName = "Goods";
            // The ID is passed as null, and the query after the save reads dt.Rows[0]["ID"], so it
            // relies on the generator putting the assigned value back into the row.
            dt.Rows.Add(null, "pen", 1.5m, 4);
            dt.Rows.Add(null, "ink", 2.25m, 2);
            using (var trans = new DbHelperTransHelper(db, true))
            using (CommandGenerator gen = trans.CreateCommandGenerator(dt))
            {
                gen.AutoIncField = "ID";
                gen.Execute(trans.Transaction, true);
            }
            DataTable saved = db.GetDataTable($"SELECT * FROM Goods WHERE ID >= {dt.Rows[0]["ID"]} ORDER BY ID");
            foreach (DataRow dr in saved.Rows)
            {
                Console.WriteLine($"{dr["ID"]} {dr["Name"]} {dr["Price"]} x {dr["Qty"]}");
            }
            var formula = new RowFormula("Price＊Qty", saved.Rows[0]);
            Console.WriteLine(formula.Parse() ? $"{formula.Formula} = {formula.Result}" : formula.ErrorMsg);
        }
        Console.WriteLine($"{date:yyyy-MM-dd} {new ChineseCalendar(date).LunarDate}");
        return 0;
    }
}
