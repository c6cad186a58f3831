0,0,0,cds/dati/
