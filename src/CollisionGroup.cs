/*
 * Describes a named collision group of a Project; it reads and sets its Changed flag through the
 * owner.
 */
namespace PinballEditor
{
    public class CollisionGroup
    {
        public Project owner;
        public int id;
        public string name = "";
        public uint collides_with;

        public CollisionGroup(Project owner, int id)
        {
            this.owner = owner;
            this.id = id;
            // All 32 bits of the mask start set.
            this.collides_with = uint.MaxValue;
        }

        public bool Changed { get { return this.owner.Changed; } set { this.owner.Changed = value; } }
        public override string ToString() { return name; }
    }
}
