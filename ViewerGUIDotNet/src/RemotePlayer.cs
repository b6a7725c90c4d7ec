/*
 * Moves a simulated player in a straight line across the XY plane at a fixed speed, inside the
 * square ±MaxPlayArea. When a step would leave that square, the step is undone and a new random
 * direction is chosen. Start X and Y lie within half the area; for example, maxPlayArea 15 gives
 * values in (−7.5, 7.5), with Z fixed at 1.75.
 */
using System;

namespace ViewerGUIDotNet
{
    public class RemotePlayer
    {
        public RemotePlayer(int id, string name, double speed, double maxPlayArea)
        {
            Id = id;
            Name = name;
            Speed = speed;
            MaxPlayArea = maxPlayArea;
            PosX = (getRandNegPos() * maxPlayArea)/2.0;
            PosY = (getRandNegPos() * maxPlayArea)/2.0;
            PosZ = 1.75;

            calcNewDir();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so rnd is ready when the constructor
        /// calls getRandNegPos.
        /// </summary>
        Random rnd = new Random();

        double getRandNegPos()
        {
            // NextDouble gives a value in [0, 1), and a second draw flips its sign half the time,
            // so the result lies in (−1, 1).
            double val = rnd.NextDouble();

            if (rnd.NextDouble() < 0.5)
                val *= -1.0;

            return val;
        }

        public int Id { set; get; }
        public string Name { set; get; }
        public double Speed { set; get; }
        public double MaxPlayArea { set; get; }
        public double PosX { set; get; }
        public double PosY { set; get; }
        public double PosZ { set; get; }
        public double DirX { set; get; }
        public double DirY { set; get; }
        public double DirZ { set; get; }

        /// <summary>
        /// time is in seconds. For example, with Speed 2.5, time 0.02 and direction (0.6, 0.8), X
        /// grows by 0.03 and Y by 0.04.
        /// </summary>
        public void updatePosition(double time)
        {
            double prevX = PosX;
            double prevY = PosY;

            PosX += DirX * Speed * time;
            PosY += DirY * Speed * time;
            PosZ += DirZ * Speed * time;

            // Only X and Y are checked and restored. DirZ is always 0, so Z never changes.
            if (Math.Abs(PosX) > MaxPlayArea || Math.Abs(PosY) > MaxPlayArea)
            {
                PosX = prevX;
                PosY = prevY;
                calcNewDir();
            }
        }

        void calcNewDir()
        {
            DirX = getRandNegPos();
            DirY = getRandNegPos();
            DirZ = 0.0;
            normalizeDir();
        }

        void normalizeDir()
        {
            double x = DirX;
            double y = DirY;
            double z = DirZ;

            double len = length(x, y, z);
            // A zero-length direction, which needs both random draws to be 0, is left as is and
            // the player stands still.
            if (len > 0.0)
            {
                double lenI = 1.0 / len;
                DirX = x * lenI;
                DirY = y * lenI;
                DirZ = z * lenI;
            }
        }

        double length(double x, double y, double z)
        {
            return Math.Sqrt(x * x + y * y + z * z);
        }

    }
}
