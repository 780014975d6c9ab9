/*
 * Builds display records for rule files from their paths and keeps them in an observable list that
 * can be appended to, updated in place or pruned by path. CreateRuleMetaData derives each record's
 * fields from the path and appends it. updateDataCollection and RemoveDataItem find an entry
 * through GetCollectionIndex, which matches the exact stored path and returns -1 when it is
 * absent. Only Filename and Isfileactive raise PropertyChanged, and only when their value actually
 * changes.
 */
using System.Collections.ObjectModel ;
using System.ComponentModel ;
using System.IO ;
using System.Runtime.CompilerServices ;

namespace DictaRouterInterface.Data ;

internal class RuleMetaData : INotifyPropertyChanged {
  /// <summary>
  /// Each instance owns its own list, and CreateRuleMetaData adds new records to the list of the
  /// instance that calls it, not to the new record's own list.
  /// </summary>
  public ObservableCollection<RuleMetaData> RuleDataCollection { get ; set ; } = new () ;
  /// <summary>
  /// This is the "path not listed" value that GetCollectionIndex returns, and callers check it
  /// before removing or replacing an entry.
  /// </summary>
  private int _defaulIndex = -1 ;

  private   bool _isfileactive  = true ;
  private   string _filename   = string.Empty ;
  private   string _filefullname = string.Empty ;
  private   string _filepath   = string.Empty ;
  private   string _sourcepath = string.Empty ;
  private   string _targetpath = string.Empty ;
  public event  PropertyChangedEventHandler PropertyChanged ;

  public string Filefullname {
    get => _filefullname ;
    set => _filefullname = value ;
  }

  public string Filepath {
    get => _filepath ;
    set => _filepath = value ;
  }
  public string Sourcepath {
    get => _sourcepath ;
    set => _sourcepath = value ;
  }
  public string Targetpath {
    get => _targetpath ;
    set => _targetpath = value ;
  }
  public string Filename {
    get => _filename ;
    set {
      if ( value == _filename ) { return ; }
      _filename = value ;
      OnPropertyChanged() ;
    }
  }

  public bool Isfileactive {
    get => _isfileactive ;
    set {
      if ( value == _isfileactive ) { return ; }
      _isfileactive = value ;
      OnPropertyChanged() ;
    }
  }

  protected virtual void OnPropertyChanged( [CallerMemberName] string propertyName = null ) { PropertyChanged?.Invoke( this , new PropertyChangedEventArgs( propertyName ) ) ; }

  public RuleMetaData CreateRuleMetaData( string filepath ) {
    string filefullname = Path.GetFileNameWithoutExtension( filepath ).Replace( "²2" , "/" ) ;

    // Names of 35 or more characters are cut to 34 plus "...", so a 40-character name becomes 37
    // characters. An exact-case ".rtp" extension gives an inactive record, and any other extension
    // gives an active one.
    RuleMetaData RuleData = new RuleMetaData {
      Filefullname = filefullname ,
      Filename = filefullname.Length < 35 ? filefullname : filefullname.Substring( 0 , 34 ) + "..." ,
      Filepath = filepath ,
      Sourcepath = Utils.GetSourcePath( filepath ) ,
      Targetpath = Utils.GetTargetPath( filepath ) ,
      Isfileactive = ( Path.GetExtension( filepath ) == ".rtp" ? 0 : 1 ) != 0
    } ;

    RuleDataCollection.Add( RuleData ) ;

    return RuleData ;
  }


  public void RemoveDataItem( string filepath ) {
    int index = GetCollectionIndex( filepath ) ;
    int count = RuleDataCollection.Count ;
    if ( index != _defaulIndex )
      if ( count >= index ) {
        RuleDataCollection.RemoveAt( index ) ;
      }
  }

  /// <summary>
  /// Acts only when the path is already listed, and replaces the existing entry in place.
  /// </summary>
  public void updateDataCollection( string filepath ) {
    int index = GetCollectionIndex( filepath ) ;
    if ( index != _defaulIndex ) {
      if ( RuleDataCollection.Count >= index ) {
        RuleMetaData RuleData = CreateRuleMetaData( filepath ) ;
        // CreateRuleMetaData appended the new record at the end, so dropping the last item
        // restores the original count before the old entry is overwritten at its position.
        RuleDataCollection.RemoveAt( RuleDataCollection.Count - 1 ) ;
        RuleDataCollection[ index ] = RuleData ;
      }
    }
  }

  public int GetCollectionIndex( string filepath ) {
    foreach ( RuleMetaData RuleData in RuleDataCollection ) {
      if ( RuleData.Filepath == filepath ) {
        int index = RuleDataCollection.IndexOf( RuleData ) ;
        return index ;
      }
    }

    return _defaulIndex ;
  }
}
