/*
 * Drives an editable copy of an entity through edit, apply and reset. It checks that edits stay in
 * the copy until applied, that applying or resetting clears the dirty state, and that
 * IsDirtyChanged reports each change of that state.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Milatix.LionFramework.Infrastructure.Tests
{
    [TestClass]
    public class EntityContainerBaseTests
    {
        public class Entity
        {
            public string Name;
        }

        private class NameContainer : EntityContainerBase<Entity>
        {
            public string Name;

            public NameContainer(Entity entity) : base(entity)
            {
                Init();
            }

            public void Edit(string name)
            {
                Name = name;
                // Changing the field alone does not mark the container; SetDirtyFlag is what makes
                // IsDirty true.
                SetDirtyFlag();
            }

            protected override void OnReadFromEntity()
            {
                Name = Entity.Name;
            }

            protected override void OnWriteToEntity()
            {
                Entity.Name = Name;
            }
        }

        [TestMethod]
        public void EditsAreDirtyUntilAppliedOrReset()
        {
            var entity = new Entity { Name = "a" };
            var container = new NameContainer(entity);
            var changes = new List<bool>();
            container.IsDirtyChanged += changes.Add;

            container.Edit("b");
            Assert.IsTrue(container.IsDirty);
            container.ApplyChanges();
            Assert.AreEqual("b", entity.Name);
            Assert.IsFalse(container.IsDirty);

            container.Edit("c");
            // Reset discards "c" and reads the applied "b" back from the entity.
            container.Reset();
            Assert.AreEqual("b", container.Name);
            Assert.IsFalse(container.IsDirty);
            // The event fires only when the dirty state changes: edit to b, apply, edit to c,
            // reset.
            CollectionAssert.AreEqual(new[] { true, false, true, false }, changes);
        }
    }
}
