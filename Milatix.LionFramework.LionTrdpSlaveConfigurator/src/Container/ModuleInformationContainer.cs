/*
 * Wraps a TRDP module information entity in an editable container that mirrors four of its fields
 * as properties raising change notifications. OnReadFromEntity copies the entity's values into the
 * properties, and OnWriteToEntity copies them back. The constructor hands the entity to the base
 * class before calling Init.
 */
using Milatix.LionFramework.Infrastructure;

namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Container
{
  public class ModuleInformationContainer : EntityContainerBase<Data.Trdp.ModuleInformation>
  {
    private string _articleNumber;
    private ushort _reserved1;
    private ushort _moduleId;
    private string _description;

    public ModuleInformationContainer(Data.Trdp.ModuleInformation moduleInforamtion) : base(moduleInforamtion)
    {
      Init();
    }

    public string ArticleNumber
    {
      get { return _articleNumber; }
      set
      {
        // Comparing first means assigning an equal value raises no notification; string comparison
        // is by value, so an equal but distinct string instance is skipped too.
        if (value != _articleNumber)
        {
          this._articleNumber = value;
          OnPropertyChanged(nameof(this.ArticleNumber));
        }
      }
    }

    public ushort Reserved1
    {
      get { return _reserved1; }
      set
      {
        if (value != _reserved1)
        {
          this._reserved1 = value;
          OnPropertyChanged(nameof(this.Reserved1));
        }
      }
    }

    public ushort ModuleId
    {
      get { return _moduleId; }
      set
      {
        if (value != _moduleId)
        {
          this._moduleId = value;
          OnPropertyChanged(nameof(this.ModuleId));
        }
      }
    }

    public string Description
    {
      get { return _description; }
      set
      {
        if (value != _description)
        {
          this._description = value;
          OnPropertyChanged(nameof(this.Description));
        }
      }
    }

    protected override void OnReadFromEntity()
    {
      // Assigning through the properties rather than the fields raises a notification for each
      // value that differs from the current one.
      ArticleNumber = Entity.ArticleNumber;
      Reserved1 = Entity.Reserved1;
      ModuleId = Entity.ModuleId;
      Description = Entity.Description;
    }

    protected override void OnWriteToEntity()
    {
      // Overwrites all four entity fields with the container's current values, including ones that
      // were never edited.
      Entity.ArticleNumber = ArticleNumber;
      Entity.Reserved1 = Reserved1;
      Entity.ModuleId = ModuleId;
      Entity.Description = Description;
    }
  }
}
