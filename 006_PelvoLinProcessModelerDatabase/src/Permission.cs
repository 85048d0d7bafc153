using System;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database
{
    public class Permission
    {
        public Permission(bool read, bool write, bool delete)
        {
            this.read = read;
            this.write = write;
            this.delete =delete;
        }

      /// <summary>
      /// Matching is exact and case-sensitive. "RWD" grants all three rights, "RW" grants write and
      /// read, and "R" grants read only. Any other string, including lower-case "rw", grants
      /// nothing.
      /// </summary>
      public Permission(String permission)
      {
        this.delete = permission.Equals("RWD");
        this.write = this.delete || permission.Equals("RW");
        this.read = this.write || permission.Equals("R");
      }
      /// <summary>
      /// Only this copy constructor carries over SeeTrash; the other constructors leave it false.
      /// </summary>
      public Permission(Permission other)
      {
        this.read = other.read;
        this.write = other.write;
        this.delete = other.delete;
        this.seeTrash = other.seeTrash;
      }

        public bool Read
        {
            get { return read; }
            set { read = value; }
        }
        public bool Write
        {
            get { return write; }
            set { write = value; }
        }
        public bool Delete
        {
            get { return delete; }
            set { delete = value; }
        }

      public bool SeeTrash
      {
        get { return seeTrash; }
        set { seeTrash = value; }
      }

        private bool read;
        private bool write;
        private bool delete;
      private bool seeTrash;

        /// <summary>
        /// Reports only the highest right. Write without read still prints "RW", and SeeTrash does
        /// not appear.
        /// </summary>
        public override string ToString()
        {
            if (this.delete)
                return "RWD";
            if (this.write)
                return "RW";
            if (this.read)
                return "R";

            return "-";
        }

        /// <summary>
        /// returns the bitewise lesser (a)nd(b) of a and b
        /// </summary>
        /// <param name="a">first permission</param>
        /// <param name="b">second permission</param>
        /// <returns>the combination of a with the lesser permission set of b</returns>
        public static Permission Lesser(Permission a, Permission b)
        {
          // Example: RW combined with R gives R. SeeTrash is false in the result of both Lesser
          // and Higher.
          return new Permission(a.read && b.read, a.write && b.write, a.delete && b.delete);
        }
        /// <summary>
        /// returns the bitewise higher (a)or(b) of a and b
        /// </summary>
        /// <param name="a">first permission</param>
        /// <param name="b">second permission</param>
        /// <returns>the combination of a with the higher permission set of b</returns>
        public static Permission Higher(Permission a, Permission b)
        {
          return new Permission(a.read || b.read, a.write || b.write, a.delete || b.delete);
        }

      /// <summary>
      /// Gets a new permissionset with no permission
      /// </summary>
      /// <returns>new permission set with no permission</returns>
      public static Permission None()
      {
        return new Permission(false, false, false);
      }

      /// <summary>
      /// Gets a new permissionset with all permission
      /// </summary>
      /// <returns>new permission set with all permission</returns>
      public static Permission All()
      {
        return new Permission(true, true, true);
      }
    }
}
