using System;
using System.Reflection;

namespace LoopPuzzle.Tests
{
    /// <summary>
    /// A board set up by hand in a shown Form1, to run one of its own methods on it: clues in
    /// currentData, edges in indexH/indexV (1 line, 0 ruled out, -1 open), reached by reflection.
    /// </summary>
    internal sealed class Board : IDisposable
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        public readonly Driver D;
        public readonly int[] H;
        public readonly int[] V;

        /// <summary>One string per row of clues; '.' is a cell without a clue.</summary>
        public Board(params string[] rows)
        {
            D = new Driver(rows[0].Length, rows.Length);
            H = Get<int[]>("indexH");
            V = Get<int[]>("indexV");
            for (int i = 0; i < H.Length; i++)
            {
                H[i] = V[i] = -1;
            }
            string[,] data = Get<string[,]>("currentData");
            for (int row = 0; row < rows.Length; row++)
            {
                for (int col = 0; col < rows[row].Length; col++)
                {
                    data[col, row] = rows[row][col] == '.' ? string.Empty : rows[row][col].ToString();
                }
            }
            // The program keeps the shown clues in tempData and orgData too.
            Array.Copy(data, Get<string[,]>("tempData"), data.Length);
            Array.Copy(data, Get<string[,]>("orgData"), data.Length);
            Form1.placeMode = 3;
        }

        public T Get<T>(string field) => Get<T>(D.Form, field);

        public void Set(string field, object value) => Set(D.Form, field, value);

        public object Call(string method, params object[] args) => Call(D.Form, method, args);

        public static T Get<T>(Form1 form, string field) => (T)typeof(Form1).GetField(field, Private).GetValue(form);

        public static void Set(Form1 form, string field, object value) => typeof(Form1).GetField(field, Private).SetValue(form, value);

        public static object Call(Form1 form, string method, params object[] args)
        {
            try
            {
                return typeof(Form1).GetMethod(method, Private).Invoke(form, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>The index of point (col, row) in indexH/indexV.</summary>
        public static int P(int col, int row) => col + row * (Form1.gridDimensionX + 1);

        public void Dispose() => D.Dispose();
    }
}
