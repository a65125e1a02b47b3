/*
 * Checks that a ChildCollection keeps each child's Parent in step with membership. Adding a child
 * sets its Parent to the owner, while removing, clearing or replacing it by index sets it back to
 * null. An item that already has a parent is refused and not added. xUnit builds the class anew
 * for each test, so every test starts with an empty collection over its own owner.
 */
using System;
using ElleLix.Visualization.Layout.Model;
using Xunit;

namespace ElleLix.Visualization.Layout.Tests
{
    public class ChildCollectionTests
    {
        private readonly Owner owner = new Owner();

        private readonly ChildCollection<Child, Owner> children;

        public ChildCollectionTests()
        {
            this.children = new ChildCollection<Child, Owner>(this.owner);
        }

        [Fact]
        public void Add_SetsParent()
        {
            var child = new Child();

            this.children.Add(child);

            Assert.Same(this.owner, child.Parent);
        }

        [Fact]
        public void Add_ItemThatHasAParent_IsRefused()
        {
            // The parent here is a different Owner, so the refusal does not depend on this
            // collection's owner. The empty check shows the item was not stored before the throw.
            var child = new Child { Parent = new Owner() };

            Assert.Throws<ArgumentException>(() => this.children.Add(child));
            Assert.Empty(this.children);
        }

        [Fact]
        public void RemoveAndClear_ResetParent()
        {
            var removed = new Child();
            var cleared = new Child();
            this.children.Add(removed);
            this.children.Add(cleared);

            this.children.Remove(removed);
            this.children.Clear();

            Assert.Null(removed.Parent);
            Assert.Null(cleared.Parent);
        }

        [Fact]
        public void SetItem_MovesParentToNewItem_AndKeepsItWhenTheItemIsTheSame()
        {
            var replaced = new Child();
            var added = new Child();
            this.children.Add(replaced);

            this.children[0] = added;
            // The second assignment puts the item over itself, and the asserts below require its
            // Parent to stay the owner rather than be reset as a replaced item's is.
            this.children[0] = added;

            Assert.Null(replaced.Parent);
            Assert.Same(this.owner, added.Parent);
        }

        private sealed class Owner
        {
        }

        private sealed class Child : IHasParent<Owner>
        {
            public Owner Parent { get; set; }
        }
    }
}
