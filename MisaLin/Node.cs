namespace MisaLin
{
    /// <summary>
    /// An analysis node: its position in mm and its id in the Cdswin node file (1-based).
    /// </summary>
    public class Node
    {
        double x_, y_, z_;
        int id_;
        public Node(int id, double x, double y, double z)
        {
            id_ = id;
            x_ = x;
            y_ = y;
            z_ = z;
        }
        public int id { get { return id_; } }
        public double x { get { return x_; } }
        public double y { get { return y_; } }
        public double z { get { return z_; } }
    }
}
