unit Uses;

interface

uses
  System.Windows.Forms, SysUtils, System.Collections,
  Classes, System.Xml.T, System.Windows.Forms.T;

implementation

uses
  System.Collections.T, System.Drawing, Windows;

type
  TMain = class
    Items: TArrayList;
    Ticker: Timer;
  end;

{ Type names for Find Namespaces, one a line:
  Timer
  TArrayList
  TNoSuchType
}

end.
