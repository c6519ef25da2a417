/*
 * Holds plain values for every header property of ITdbHeaderViewModel, with no DeviceContainer
 * behind them. Each property reads and writes its own private field. A setter raises a change
 * notification only when the new value differs from the stored one. Unlike TdbHeaderViewModel,
 * setting a value here never resets a checksum, formats a number or derives one property from
 * another.
 */
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Trdp;
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Content;
using System;
namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
  /// <summary>
  /// Each property has its own backing field and nothing is computed, so text such as SafetyCSumStr
  /// is shown exactly as assigned, with no hex formatting and no "(invalid)" suffix.
  /// </summary>
  public class DesignTimeTdbHeaderViewModel : DesignTimeTabViewModel, ITdbHeaderViewModel
  {

    #region Private properties
    private String _safetyCSumStr;
    private String _cSumStr;
    private String _tdbLength;
    private String _version;
    private String _date;
    private String _description;
    private String _hostName;
    private String _type;
    private DataSetContainer _diagnosticDataSet;
    private TargetDevice _tdType;
    private String _configurationName;
    #endregion

    /// <summary>
    /// Every field keeps its default: the strings and DiagnosticDataSet start null, and
    /// TargetDeviceType starts at the default value of TargetDevice until it is assigned.
    /// </summary>
    public DesignTimeTdbHeaderViewModel()
    {
    }

    public string SafetyCSumStr
    {
      get
      {
        return _safetyCSumStr;
      }
      set
      {
        // String != compares text, so assigning equal text raises no PropertyChanged; every setter
        // below repeats this guard with its own field and property name.
        if (value != _safetyCSumStr)
        {
          _safetyCSumStr = value;
          OnPropertyChanged("SafetyCSumStr");
        }
      }
    }

    public string CSumStr
    {
      get
      {
        return _cSumStr;
      }
      set
      {
        if (value != _cSumStr)
        {
          _cSumStr = value;
          OnPropertyChanged("CSumStr");
        }
      }
    }

    public string TdbLength
    {
      get
      {
        return _tdbLength;
      }
      set
      {
        if (value != _tdbLength)
        {
          _tdbLength = value;
          OnPropertyChanged("TdbLength");
        }
      }
    }

    public string Version
    {
      get
      {
        return _version;
      }
      set
      {
        if (value != _version)
        {
          _version = value;
          OnPropertyChanged("Version");
        }
      }
    }

    public string Date
    {
      get
      {
        return _date;
      }
      set
      {
        if (value != _date)
        {
          _date = value;
          OnPropertyChanged("Date");
        }
      }
    }

    public string Description
    {
      get
      {
        return _description;
      }
      set
      {
        if (value != _description)
        {
          _description = value;
          OnPropertyChanged("Description");
        }
      }
    }

    public string HostName
    {
      get
      {
        return _hostName;
      }
      set
      {
        if (value != _hostName)
        {
          _hostName = value;
          OnPropertyChanged("HostName");
        }
      }
    }

    public string Type
    {
      get
      {
        return _type;
      }
      set
      {
        if (value != _type)
        {
          _type = value;
          OnPropertyChanged("Type");
        }
      }
    }

    public DataSetContainer DiagnosticDataSet
    {
      get
      {
        return _diagnosticDataSet;
      }
      set
      {
        if (value != _diagnosticDataSet)
        {
          _diagnosticDataSet = value;
          OnPropertyChanged("DiagnosticDataSet");
        }
      }
    }

    public TargetDevice TargetDeviceType
    {
      get
      {
        return _tdType;
      }
      set
      {
        if (value != _tdType)
        {
          _tdType = value;
          OnPropertyChanged("TargetDeviceType");
        }
      }
    }

    public string ConfigurationName
    {
      get
      {
        return _configurationName;
      }
      set
      {
        if (value != _configurationName)
        {
          _configurationName = value;
          OnPropertyChanged("ConfigurationName");
        }
      }
    }

  }
}
